/*
 * A step that exposes a countdown value and is started with a callback through Start.
 */
using System;
using System.ComponentModel;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface ISuccessStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        int Countdown { get; }

        void Start(Action callback);
    }
}
