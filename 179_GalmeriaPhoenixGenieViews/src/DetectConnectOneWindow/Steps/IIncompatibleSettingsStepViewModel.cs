/*
 * A step configured with an incompatibility and a callback that receives the binaural conflict
 * decisions, as an array, when it closes.
 */
using System;
using System.ComponentModel;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IIncompatibleSettingsStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        void Configure(Incompatibility incompatibility, Action<BinauralConflictDecision[]> closingCallback);
    }
}
