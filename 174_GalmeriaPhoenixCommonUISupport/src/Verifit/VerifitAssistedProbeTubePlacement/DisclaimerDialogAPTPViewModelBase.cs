/*
 * Runs the disclaimer dialog for Verifit-assisted probe tube placement. Initialize marks the
 * app-lifetime preference true and fills MessageLines from the subclass's CreateMessageLines. The
 * Ok command writes the checkbox state held by SuppressDialogCommand into the HCP preference and
 * then sets DialogResult to true. VerifitAssistedProbeTubePlacementModuleBase reads that same HCP
 * preference to decide whether to show this dialog again.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitAssistedProbeTubePlacement
{
    public abstract class DisclaimerDialogAPTPViewModelBase : ConfirmationDialogViewModelBase
    {
        /// <summary>
        /// Category and Element match the path that the module base reads before showing this
        /// dialog, so changing either side stops suppression from working.
        /// </summary>
        private readonly PreferencePath suppressDisclaimerDialogAPTP  = new PreferencePath { Category = "DisclaimerAPTP", Element = "SuppressDisclaimerDialogAPTPHcp" };
        /// <summary>
        /// Set to true on every Initialize, whatever the user later chooses.
        /// </summary>
        private readonly PreferencePath suppressDisclaimerDialogAPTPAppLifetime = new PreferencePath { Category = "DisclaimerAPTP", Element = "SuppressDisclaimerDialogAPTPAppLifetime" };

        private readonly Lazy<IPreferenceManager> preferenceManager;

        public UICollection<UIDataItem> MessageLines { get; } = new UICollection<UIDataItem>();
        public Message DisclaimerMessage { get; } = new Message{ LabelKey = "String.Disclaimer.VerifitAssistedProbeTubePlacement.Line4", Level = MessageLevel.Information };

        public DisclaimerDialogAPTPViewModelBase(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager)
            : base(viewModelSupport)
        {
            this.preferenceManager = preferenceManager;
            Severity = Severity.Warning;
        }

        /// <summary>
        /// This command only holds the checkbox state. It is not added to Commands, its execute
        /// does nothing, and only IsChecked is read, by SuppressDialog when Ok runs.
        /// </summary>
        public UICommand SuppressDialogCommand { get; private set; }
        protected override void AddCommands()
        {
            base.AddCommands();

            // Ok can always execute. Whether it is the preferred button follows the
            // PmsRelatedContent feature toggle.
            Commands.Add(new UICommand(execute: OkAction, canExecute: () => true)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Close.Label",
                IsPreferred = IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.PmsRelatedContent)
            });

            SuppressDialogCommand = new UICommand(execute: DoNothing, canExecute: null)
            {
                Id = "SuppressDialog",
                LabelKey = "String.Common.Command.SuppressDialog.Label",
                IsChecked = false
            };

            void DoNothing() { }
        }

        private void OkAction()
        {
            // The preference is saved before DialogResult is set. In this class, suppression is
            // stored only through this Ok path.
            SuppressDialog();
            DialogResult = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            preferenceManager.Value.SetPreference(suppressDisclaimerDialogAPTPAppLifetime, true);
            SetMessageLines();
        }

        private void SuppressDialog()
        {
            preferenceManager.Value.SetPreference(suppressDisclaimerDialogAPTP, SuppressDialogCommand.IsChecked);
        }

        /// <summary>
        /// Subclasses supply the lines, which are added to MessageLines in array order.
        /// </summary>
        protected abstract Message[] CreateMessageLines();

        private void SetMessageLines()
        {
            MessageLines.AddRange(CreateMessageLines());
        }
    }

}
