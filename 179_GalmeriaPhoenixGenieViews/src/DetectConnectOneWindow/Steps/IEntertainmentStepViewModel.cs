/*
 * Exposes the key of the message the entertainment step shows.
 */
using System.ComponentModel;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IEntertainmentStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        string MessageKey { get; }
    }
}
