/*
 * Reports jobs as disabled only when DISABLE_JOBS parses as boolean true; a missing or unparsable
 * value leaves jobs enabled.
 */
namespace MileZo.WebApp.Hangfires
{
    public static class JobControl
    {
        private const string DISABLE_JOBS = nameof(DISABLE_JOBS);
        public static bool IsDisableJobs => bool.TryParse(Environment.GetEnvironmentVariable(DISABLE_JOBS), out var value) && value;
    }
}
