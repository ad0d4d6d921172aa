/*
 * Publishes a StateChanged event whose arguments may be any EventArgs type.
 */
namespace Syrora.MpHal.ChipService;

public interface INotifyStateChanged<TEventArgs> where TEventArgs : EventArgs
{
    event EventHandler<TEventArgs> StateChanged;
}
