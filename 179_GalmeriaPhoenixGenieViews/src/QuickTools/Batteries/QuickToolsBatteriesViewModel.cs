/*
 * Specializes the batteries view model for the Quick Tools screen. The constructor passes every
 * dependency straight to BatteriesViewModel and keeps none of them itself. The only added behavior
 * is a navigation command, built when the base class asks for commands. ToBatteriesCommand stays
 * null until AddCommands has run, so a binding to it relies on that override having been called
 * first.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Batteries;
using System;

namespace Galmeria.Phoenix.GenieViews.QuickTools.Batteries
{
    /// <summary>
    /// View model for the "Batteries" screen in Quick Tools.
    /// </summary>
    [Export(typeof(QuickToolsBatteriesViewModel), IsSingleton = false)]
    public class QuickToolsBatteriesViewModel : BatteriesViewModel
    {
        /// <summary>
        /// Gets the command that navigates to the batteries screen.
        /// </summary>
        public IPhoenixCommand ToBatteriesCommand { get; set; }

        /// <summary>
        /// Takes the same ten dependencies as BatteriesViewModel, in the same order, and forwards
        /// them unchanged; keep the two lists in step whenever the base signature changes.
        /// </summary>
        [ImportingConstructor]
        public QuickToolsBatteriesViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IBatteryManager> batteryManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<ITemporarySessionManager> temporarySessionManager)
            : base(
                viewModelSupport,
                usageLogger,
                remoteAssistanceStatus,
                configurationManagerSupport,
                selectionSupport,
                batteryManager,
                connectedSidesInfo,
                instrumentSelectionManager,
                preferenceManager,
                temporarySessionManager)
        {
        }

        protected override void AddCommands()
        {
            // Calling the base first keeps the commands that BatteriesViewModel sets up; without
            // it only ToBatteriesCommand would be created here.
            base.AddCommands();

            // Wraps the command looked up by the name "To_Batteries" and gives it the Quick Tools
            // label resource key for display.
            ToBatteriesCommand = new UICommand(GetCommand("To_Batteries"))
                                     {
                                         LabelKey = "String.QuickTool.Command.Batteries.Label",
                                     };
        }
    }
}
