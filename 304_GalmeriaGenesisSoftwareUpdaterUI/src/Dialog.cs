/*
 * Declares the shared contracts for updater dialogs: callbacks for accepting or cancelling a
 * dialog of a given DialogType, the enum of dialog kinds, and what a dialog owner exposes, namely
 * tray icon, download progress and remaining-time text.
 */
using System.Windows.Forms;

namespace Galmeria.Genesis.SoftwareUpdater.UI
{
    public delegate void DelegateAcceptedDialog(DialogType dialogType);

    public delegate void DelegateCanceledDialog(DialogType dialogType);

    public interface IDialogOwner
    {
        NotifyIcon NotifyIcon { get; }
        double DownloadProgress { get; }
        string RemainingTimeString { get; }
    }

    public enum DialogType
    {
        UpdateFound,
        Install,
        NoUpdateFound,
        ApplicationIsRunning,
        InstallationFilesCorrupted,
        ServiceNotRunning,
        InsufficientDiscSpace,
    }
}
