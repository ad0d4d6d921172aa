/*
 * Collects user decisions on binaural setting conflicts through modal dialogs. Collect hands the
 * conflicts to a BinauralConflictsDispatcher. When the dispatcher raises UserDecisionRequested,
 * the module opens a dialog through a named command. The dialog's view model reports back through
 * UserDecisionProvided, which forwards the decisions with the current session id to the
 * dispatcher. Initialize must run before Collect so that the event handler is attached and the
 * view factories exist; derived classes can register more kinds with Register.
 */
using System;
using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Syrora.AudiologyService; // BinauralSettingsType (as 174's connect-flow files name it)

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    public abstract class IncompatibleSettingsModule : Module, IBinauralSettingsDecisionCollector
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly BinauralConflictsDispatcher core;

        public IncompatibleSettingsModule(
            Lazy<IBinauralConflictsPreProcessor> incompatibilityDetector,
            Lazy<IFittingSupport> fittingSupport,
            IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.fittingSupport = fittingSupport;
            // The dispatcher is built here from the incompatibility detector and is owned by this
            // module alone.
            this.core = new BinauralConflictsDispatcher(incompatibilityDetector);
        }

        /// <summary>
        /// Opens the Non Compatible Settings dialog with the Settings panel.
        /// </summary>
        void AskUserForDecision(Incompatibility settingToHandle)
        {
            // These two kinds open the confirmation dialog and every other kind opens the settings
            // dialog; either command receives the incompatibility value, and nothing opens if
            // GetCommand returns null.
            if (settingToHandle == Incompatibility.CeiProcessingIndicatorRange || settingToHandle == Incompatibility.CurrentAudiogram)
            {
                this.GetCommand("OpenIncompatibleSettingsConfirmation")?.Execute(settingToHandle);
            }
            else
            { 
                this.GetCommand("OpenIncompatibleSettings")?.Execute(settingToHandle);
            }
        }

        public override void Initialize()
        {
            // Without this subscription, conflicts that need a user choice would never open a
            // dialog.
            core.UserDecisionRequested += (s, e) => AskUserForDecision(e.ConflictToSolve);

            Register(Incompatibility.CustomizeProgram);
            Register(Incompatibility.VolumeControlRangeHCP);
            Register(Incompatibility.FrequencyRangeHCP);
        }

        protected void Register(Incompatibility mode)
        {
            // Each registered view goes to ModalDialogRegion, and its view model is configured
            // with the mode and with UserDecisionProvided, so closing the dialog reports back to
            // the dispatcher.
            RegisterViewFactory<IncompatibleSettingsView, IncompatibleSettingsViewModel>(GetViewName(mode), "ModalDialogRegion",
                vm =>
                {
                    vm.Configure(mode, UserDecisionProvided);
                });
        }

        private static string GetViewName(Incompatibility mode)
        {
            // For example, CustomizeProgram gives "IncompatibleCustomizeProgramView", the same
            // name the open commands must use.
            return "Incompatible" + mode + "View";
        }

        public Task<BinauralConflictDecision[]> Collect(string fittingSessionId, BinauralSettingsType[] conflicts)
        {
            return core.Process(fittingSessionId, conflicts);
        }

        /// <summary>
        /// The method is invoked by the GUI, every time the user makes the required decision.
        /// </summary>
        public void UserDecisionProvided(BinauralConflictDecision[] decisions)
        {
            // The session id is read from fitting support when the decision arrives, not taken
            // from the Collect call.
            this.core.OnUserDecisionProvided(fittingSupport.Value.SessionId, decisions);
        }
    }
}
