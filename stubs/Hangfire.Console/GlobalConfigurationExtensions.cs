// Stand-in for the unserved Hangfire.Console package: UseConsole() adds no console.
namespace Hangfire.Console
{
    public static class GlobalConfigurationExtensions
    {
        public static IGlobalConfiguration UseConsole(this IGlobalConfiguration configuration)
        {
            // Returns the configuration unchanged; the real package registers console filters.
            return configuration;
        }
    }
}
