/*
 * Registers Hangfire with the DI container and mounts its dashboard. AddMileZoHangfire sets up
 * serialization, Serilog logging, console output and storage, builds jobs through
 * WorkContextJobActivator, and adds a processing server unless jobs are disabled.
 * UseMileZoHangfireDashboard then serves the dashboard behind HangfireAuthorizationFilter.
 */
using Hangfire;
using Hangfire.Console;
using Hangfire.Dashboard;
using Hangfire.MemoryStorage;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace MileZo.WebApp.Hangfires
{
    public static class HangfireConfigureExtensions
    {
        public static void AddMileZoHangfire(this IServiceCollection services, Action<IGlobalConfiguration>? storageConfigure = null)
        {
            services.AddHangfire(
                (provider, configuration) =>
                {
                    configuration
                        .UseSimpleAssemblyNameTypeSerializer()
                        .UseRecommendedSerializerSettings()
                        .UseSerilogLogProvider()
                        .UseConsole();

                    // Without a storage callback, jobs are kept in process memory, so they are
                    // lost when the process restarts.
                    if (storageConfigure is null)
                    {
                        configuration.UseMemoryStorage();
                        return;
                    }

                    storageConfigure?.Invoke(configuration);
                });

            services.AddSingleton<WorkContextJobActivator>();
            // The concrete activator is a singleton, and the JobActivator service resolves to that
            // same instance, so both lookups return one object.
            services.AddSingleton<JobActivator>(serviceProvider =>
                serviceProvider.GetRequiredService<WorkContextJobActivator>());

            // When DISABLE_JOBS is true, no server is added, so this process does not execute
            // jobs.
            if (!JobControl.IsDisableJobs)
            {
                services.AddHangfireServer();
            }
        }

        public static void UseMileZoHangfireDashboard(this IApplicationBuilder app,
            string pathMatch = "/jobs",
            string dashboardTitle = "Jobs",
            Func<DashboardContext, bool>? authFunc = null)
        {
            // Every request under pathMatch (default "/jobs") is checked by the single filter
            // built from authFunc.
            app.UseHangfireDashboard(pathMatch, new DashboardOptions()
            {
                DashboardTitle = dashboardTitle,
                Authorization = new[] { new HangfireAuthorizationFilter(authFunc) }
            });
        }
    }
}
