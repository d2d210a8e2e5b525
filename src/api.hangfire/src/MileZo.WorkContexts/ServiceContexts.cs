/*
 * Holds one process-wide service provider, which is null until an application assigns it.
 */
namespace MileZo.WorkContexts
{
    public static class ServiceContexts
    {
        public static IServiceProvider Context { get; set; } = null!;
    }
}
