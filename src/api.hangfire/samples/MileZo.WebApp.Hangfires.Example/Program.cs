/*
 * Runs a sample web app that registers the MileZo Hangfire services and dashboard and queues a
 * background greeting on request. Greeter is the job type that Hangfire builds and runs later.
 */
using Hangfire;
using MileZo.WebApp.Hangfires;
using MileZo.WorkContexts;
using Serilog;

Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddMileZoHangfire();

var app = builder.Build();
// Stores the root provider in the static ServiceContexts.Context, which stays null until this line
// runs.
ServiceContexts.Context = app.Services;
app.UseMileZoHangfireDashboard();
// GET /greet?name=Ann queues Greeter.Greet("Ann") and returns the job id from Enqueue.
app.MapGet("/greet", (string name, IBackgroundJobClient jobs) => jobs.Enqueue<Greeter>(greeter => greeter.Greet(name)));
app.Run();

public class Greeter
{
    private readonly ILogger<Greeter> _logger;

    public Greeter(ILogger<Greeter> logger) { _logger = logger; }

    public void Greet(string name) => _logger.LogInformation("Hello, {Name}", name);
}
