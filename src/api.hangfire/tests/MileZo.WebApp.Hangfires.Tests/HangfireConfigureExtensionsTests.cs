/*
 * Tests the MileZo Hangfire setup on an in-process test server. They check that enqueued jobs run
 * through WorkContextJobActivator in their own scope, and that storage supplied by the caller is
 * used. They also check that DISABLE_JOBS leaves out the job server and that the dashboard follows
 * its defaults and the caller's overrides. StartAsync builds and starts a fresh app for each case.
 */
using Hangfire;
using Hangfire.MemoryStorage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MileZo.WorkContexts;
using Xunit;

namespace MileZo.WebApp.Hangfires.Tests
{
    public class HangfireConfigureExtensionsTests
    {
        /// <summary>
        /// Registers Dependency as scoped, so each job scope gets its own instance and disposes it.
        /// storage goes to AddMileZoHangfire, and configure runs on the built app before it starts.
        /// </summary>
        private static async Task<WebApplication> StartAsync(Action<WebApplication>? configure = null, Action<IGlobalConfiguration>? storage = null)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseTestServer();
            builder.Services.AddScoped<Dependency>();
            builder.Services.AddMileZoHangfire(storage);
            var app = builder.Build();
            // Assigned before StartAsync, so the static provider is set before any hosted job
            // server starts.
            ServiceContexts.Context = app.Services;
            configure?.Invoke(app);
            await app.StartAsync();
            return app;
        }

        [Fact]
        public async Task EnqueuedJobRunsInItsOwnWorkContextScope()
        {
            await using var app = await StartAsync();
            Assert.IsType<WorkContextJobActivator>(app.Services.GetRequiredService<JobActivator>());

            app.Services.GetRequiredService<IBackgroundJobClient>().Enqueue<GreetJob>(job => job.Greet("Ann"));

            // Completes only after the job's scope is disposed, because Dispose hands over the
            // name Greet stored. Getting "Ann" shows that GreetJob and Dependency shared one
            // scope, which was then released. The 30-second limit makes a job that never runs fail
            // instead of hanging.
            Assert.Equal("Ann", await Dependency.DisposedAfter.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public async Task CallersStorageIsUsedAndDisableJobsLeavesNoServer()
        {
            var storage = new MemoryStorage();
            // Set before the app is built and cleared in finally, so it cannot reach other tests
            // in the process.
            Environment.SetEnvironmentVariable("DISABLE_JOBS", "true");
            try
            {
                await using var app = await StartAsync(storage: configuration => configuration.UseStorage(storage));
                Assert.Same(storage, app.Services.GetRequiredService<JobStorage>());
                // No BackgroundJobServerHostedService among the hosted services means no job
                // server was registered.
                Assert.Empty(app.Services.GetServices<IHostedService>().OfType<BackgroundJobServerHostedService>());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DISABLE_JOBS", null);
            }
        }

        [Fact]
        public async Task DashboardIsLocalOnlyByDefaultAndTakesCallersPathTitleAndAuthorization()
        {
            await using var byDefault = await StartAsync(app => app.UseMileZoHangfireDashboard());
            // With no arguments, the dashboard serves /jobs, and the test client's request gets
            // 401.
            Assert.Equal(401, (int)(await byDefault.GetTestClient().GetAsync("/jobs")).StatusCode);

            // Uses path /work, a title, and an authorization callback that always allows, so the
            // page renders that title.
            await using var custom = await StartAsync(app => app.UseMileZoHangfireDashboard("/work", "MileZo Work", _ => true));
            Assert.Contains("MileZo Work", await custom.GetTestClient().GetStringAsync("/work"));
        }

        public class Dependency : IDisposable
        {
            /// <summary>
            /// Static, so the test can observe a disposal inside a job scope it cannot reach.
            /// TrySetResult keeps repeated disposals from throwing.
            /// </summary>
            public static readonly TaskCompletionSource<string?> DisposedAfter = new();
            public string? Greeted;

            public void Dispose() => DisposedAfter.TrySetResult(Greeted);
        }

        public class GreetJob
        {
            private readonly Dependency _dependency;

            public GreetJob(Dependency dependency) { _dependency = dependency; }

            /// <summary>
            /// Only records the name, so the scope's disposal can report it.
            /// </summary>
            public void Greet(string name) => _dependency.Greeted = name;
        }
    }
}
