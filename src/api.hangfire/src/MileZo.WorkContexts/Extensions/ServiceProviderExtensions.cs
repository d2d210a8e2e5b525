/*
 * Wraps a fresh DI scope from the given provider in an IWorkContextScope. Each new task resolves
 * its types inside its own scope, and Dispose releases what that scope created.
 */
using Microsoft.Extensions.DependencyInjection;

namespace MileZo.WorkContexts.Extensions
{
    public static class ServiceProviderExtensions
    {
        public static IWorkContextScope CreateScopeWithWorkContextForNewTask(this IServiceProvider provider)
        {
            return new WorkContextScope(provider.CreateScope());
        }

        private class WorkContextScope : IWorkContextScope
        {
            private readonly IServiceScope _scope;

            public WorkContextScope(IServiceScope scope) { _scope = scope; }

            /// <summary>
            /// Types that are not registered are still built, with constructor arguments taken from
            /// this scope.
            /// </summary>
            public object Resolve(Type type) => ActivatorUtilities.GetServiceOrCreateInstance(_scope.ServiceProvider, type);

            public void Dispose() => _scope.Dispose();
        }
    }
}
