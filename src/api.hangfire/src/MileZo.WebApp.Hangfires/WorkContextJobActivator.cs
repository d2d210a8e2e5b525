/*
 * Makes Hangfire build each job's objects from a fresh work-context scope. Each BeginScope call
 * opens a new scope from the ambient service context. The job resolves its dependencies from that
 * scope, and DisposeScope releases it when the job is finished.
 */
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
            // Constructing the activator also installs it as Hangfire's global
            // JobActivator.Current, so code that reads that static gets this instance.
            JobActivator.Current = this;
        }

        public override JobActivatorScope BeginScope(JobActivatorContext context)
        {
            // Every call creates its own scope, so two jobs never share one scope object.
            return new WorkContextJobActivatorScope(ServiceContexts.Context.CreateScopeWithWorkContextForNewTask());
        }

        internal class WorkContextJobActivatorScope : JobActivatorScope
        {
            private readonly IWorkContextScope _scope;
            /// <summary>
            /// The constructor adds the scope to this list, and DisposeScope disposes every entry.
            /// </summary>
            private readonly List<IDisposable> _disposables = new();

            public WorkContextJobActivatorScope([NotNull] IWorkContextScope scope)
            {
                _scope = scope ?? throw new ArgumentNullException(nameof(scope));
                _disposables.Add(scope);
            }

            public override object Resolve(Type type)
            {
                return _scope.Resolve(type);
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
