/*
 * Drives the REM start panel: it decides whether CLFS through Verifit and REM are available and
 * how the protocol command looks. Initialize evaluates CLFS availability, then REM availability,
 * then the protocol command. A change to the Verifit IP address preference or the
 * measurement-modules preference re-runs only the CLFS and protocol steps. The protocol command
 * shows the Verifit image when CLFS is available and otherwise the label key passed to Configure.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.RemStart
{
    [Export(new[] { typeof(RemStartViewModel) }, false)]
    public class RemStartViewModel : CommonUI.Support.ExternalMeasurement.RemAutofit.RemStartViewModelBase
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IVerifitSupport> verifitSupport;
        // Used only to compare against changed preference paths in OnPreferenceChanged.
        private readonly PreferencePath measurementModulesPath = new PreferencePath
        {
            Category = "MeasurementModules",
            Element = "AutoFitModules"
        };
        // Configure sets this and UpdateProtocolCommand reads it. It stays null until Configure
        // runs, in which case the non-CLFS branch leaves the command without a label.
        private string startAutoFitLabelKey;

        [ImportingConstructor]
        public RemStartViewModel(Lazy<IPreferenceManager> preferenceManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IViewController> viewController,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IVerifitSupport> verifitSupport,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager)
          : base(preferenceManager, tinnitusSupport, viewController, viewModelSupport, autoFitPreferenceManager)
        {
            this.fittingSupport = fittingSupport;
            this.verifitSupport = verifitSupport;

            InsertionGainProtocolLabelKey = "String.RemStart.AutoFitRemProcedure.InsertionGain.Label";
            SpeechMappingProtocolLabelKey = "String.RemStart.AutoFitRemProcedure.Speechmapping.Label";
        }

        public void Configure(string autoFitLabelKey)
        {
            startAutoFitLabelKey = autoFitLabelKey;
        }

        public override void Initialize()
        {
            base.Initialize();

            UpdateClfsAvailability();
            UpdateRemAvailability();
            // Must come after UpdateClfsAvailability, because it branches on IsClfsAvailable.
            UpdateProtocolCommand();
        }

        protected override void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // REM availability is not re-evaluated here. Only the CLFS flag and the protocol
            // command follow these two preferences.
            if (VerifitSupport.VerifitIpAddressPreferencePath.Equals(e.Path) ||
                measurementModulesPath.Equals(e.Path))
            {
                UpdateClfsAvailability();
                UpdateProtocolCommand();
            }
        }

        protected override void OpenAutofit()
        {
            viewController.Value.ActivateView("AutoFitView");
        }

        protected override void OpenClfs()
        {
            viewController.Value.ActivateView("VerifitView");
        }

        private void UpdateClfsAvailability()
        {
            IsClfsAvailable = verifitSupport.Value.IsVerifitSelectedInPreferences(preferenceManager.Value);
        }

        private void UpdateRemAvailability()
        {
            // REM counts as available only while the microphone for the REM program slot of the
            // current session is not muted.
            IsRemAvailable = !tinnitusSupport.Value.IsMicrophoneMuted(fittingSupport.Value.SessionId,
                                                                        ProgramSlot.Rem);
        }

        private void UpdateProtocolCommand()
        {
            // Each branch sets exactly one of LabelKey and GraphicKey, so the command shows either
            // the Verifit image or the configured label. With CLFS, the speech-mapping protocol is
            // also selected.
            if (IsClfsAvailable)
            {
                SelectSpeechMappingProtocol();
                ProtocolCommand.LabelKey = null;
                ProtocolCommand.GraphicKey = "Image.RemStart.Verifit";
            }
            else
            {
                ProtocolCommand.GraphicKey = null;
                ProtocolCommand.LabelKey = startAutoFitLabelKey;
            }

            ProtocolCommand.Refresh();
        }
    }
}
