/*
 * Controls access to the Hangfire dashboard: a supplied predicate fully decides access, and
 * without one only local requests get in.
 */
using Hangfire.Dashboard;

namespace MileZo.WebApp.Hangfires
{
    public class HangfireAuthorizationFilter : IDashboardAuthorizationFilter
    {
        public HangfireAuthorizationFilter(Func<DashboardContext, bool>? authFunc) { AuthFunc = authFunc; }
        public Func<DashboardContext, bool>? AuthFunc { get; }

        public bool Authorize(DashboardContext context)
        {
            if (AuthFunc is not null)
            {
                return AuthFunc(context);
            }

            // With no predicate, Hangfire's built-in local-requests-only filter decides access, so
            // remote callers are refused.
            return new LocalRequestsOnlyAuthorizationFilter().Authorize(context);
        }
    }
}
