namespace MileZo.WorkContexts
{
    public static class SolroVanContexts
    {
        public static IServiceProvider Context { get; set; } = null!;
    }
}
