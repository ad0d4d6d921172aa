/*
 * Settings selection step holding left and right selected settings, setting data, receiver-warning
 * flags and connect info; Configure supplies the connection data before Initialize runs.
 */
using System.ComponentModel;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface ISelectSettingsStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        string Header { get; }

        string Title { get; }

        Sideable<SettingSelection> SelectedSettings { get; }

        Sideable<SelectSettingsData> Data { get; }

        Sideable<bool> ShouldShowReceiverWarning { get; }
        
        Sideable<ConnectInfo> ConnectInfo { get; }

        void Configure(ConnectionData connectionData);

        void Cancel();
    }
}
