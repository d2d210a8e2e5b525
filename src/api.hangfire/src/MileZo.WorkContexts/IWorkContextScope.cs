/*
 * Declares a disposable scope that resolves instances by runtime type.
 */
namespace MileZo.WorkContexts
{
    public interface IWorkContextScope : IDisposable
    {
        object Resolve(Type type);
    }
}
