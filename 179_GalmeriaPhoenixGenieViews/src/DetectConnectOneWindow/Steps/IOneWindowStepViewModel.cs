using System.Collections.Generic;
using System.ComponentModel;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// Common contract every step of the dialog follows; the window reads these members to set up
    /// its buttons and panels.
    /// </summary>
    public interface IOneWindowStepViewModel : INotifyPropertyChanged
    {
        UICollection<IUICommand> Commands { get; }

        bool CanCancel { get; }

        bool CanPreviewSelectedInstruments { get; }

        bool DisplaySelectedInstrumentDetails { get; }

        bool CanChangeFittingLevel { get; }

        /// <summary>
        /// Decided per side, so one ear can be locked while the other can still be changed.
        /// </summary>
        ReadOnlySideable<bool> CanChangeSelection { get; }

        bool CanDisplayNotifications { get; }

        /// <summary>
        /// Help id associated with the step, decorate the help command with this id to display appropriate help.
        /// </summary>
        string HelpId { get; }

        /// <summary>
        /// Label to be shown in the UI in place of the standard prompt one statuses.
        /// </summary>
        string FooterLabel { get; }

        /// <summary>
        /// Notifications and statuses which will be displayed within a step.
        /// If <c>null</c>, all instrument related notifications are displayed.
        /// </summary>
        IReadOnlyCollection<string> NotificationsFilter { get; }

        bool ShallUpdateDemoFlexUpdateButtonDescription { get; }

        /// <summary>
        /// Initializes step after it is properly configured (has additional parameters passed).
        /// </summary>
        void Initialize();

        /// <summary>
        /// Called after the step is closed to release anything it still holds.
        /// </summary>
        void CleanupAfterClosing();
    }
}
