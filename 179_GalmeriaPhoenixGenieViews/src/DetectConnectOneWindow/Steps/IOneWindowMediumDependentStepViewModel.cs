/*
 * A step whose content depends on whether the connection medium is wireless.
 */
using System.ComponentModel;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IOneWindowMediumDependentStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        bool IsWireless { get; }
    }
}
