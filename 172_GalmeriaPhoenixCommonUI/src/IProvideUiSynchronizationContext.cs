/*
 * Gives access to the UI synchronization context used to run work.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IProvideUiSynchronizationContext
    {
        IUiSynchronizationContext SynchronizationContext { get; }
    }
}
