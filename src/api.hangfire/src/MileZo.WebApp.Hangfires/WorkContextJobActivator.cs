using System.Diagnostics.CodeAnalysis;
using MileZo.WorkContexts;
using MileZo.WorkContexts.Extensions;
using Hangfire;

namespace MileZo.WebApp.Hangfires
{
    public class WorkContextJobActivator : JobActivator
    {
        public WorkContextJobActivator()
        {
            JobActivator.Current = this;
        }

        public override JobActivatorScope BeginScope(JobActivatorContext context)
        {
            return new WorkContextJobActivatorScope(ServiceContexts.Context.CreateScopeWithWorkContextForNewTask());
        }

        internal class WorkContextJobActivatorScope : JobActivatorScope
        {
            private readonly IWorkContextScope _activator;
            private readonly List<IDisposable> _disposables = new();

            public WorkContextJobActivatorScope([NotNull] IWorkContextScope activator)
            {
                _activator = activator ?? throw new ArgumentNullException(nameof(activator));
                _disposables.Add(activator);
            }

            public override object Resolve(Type type)
            {
                return _activator.Resolve(type);
            }

            public override void DisposeScope()
            {
                foreach (var disposable in _disposables)
                {
                    disposable.Dispose();
                }
            }
        }
    }
}
