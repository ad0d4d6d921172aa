/*
 * Supplies the disclaimer lines and extra commands for the assisted probe-tube placement dialog on
 * top of its base class. The UpdateVerifitCommands feature toggle switches two things together:
 * the message layout, which is plain lines with a blank spacer when off and numbered lines when
 * on, and whether a suppress-dialog command is added after the base commands.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    using CommonUI.Support.Verifit.VerifitAssistedProbeTubePlacement;

    [Export(typeof(DisclaimerDialogAPTPViewModel))]
    public class DisclaimerDialogAPTPViewModel : DisclaimerDialogAPTPViewModelBase
    {
        [ImportingConstructor]
        public DisclaimerDialogAPTPViewModel(IViewModelSupport viewModelSupport,
            Lazy<IPreferenceManager> preferenceManager)
            : base(viewModelSupport, preferenceManager)
        {
        }

        protected override Message[] CreateMessageLines()
        {
            // With the toggle on, Line2 and Line3 become numbered entries and the blank
            // Message.Empty spacer after Line1 is dropped.
            if (IsFeatureEnabled(FeatureName.UpdateVerifitCommands))
                return CreateNumberedMessageLines();

            return new Message[]
            {
                new Message
                {
                    LabelKey = "String.Disclaimer.VerifitAssistedProbeTubePlacement.Line1", Level = 1
                },
                Message.Empty,
                new Message
                {
                    LabelKey = "String.Disclaimer.VerifitAssistedProbeTubePlacement.Line2", Level = 1
                },
                new Message
                {
                    LabelKey = "String.Disclaimer.VerifitAssistedProbeTubePlacement.Line3", Level = 1
                },
            };
        }

        private Message[] CreateNumberedMessageLines()
        {
            return new Message[]
            {
                new Message
                {
                    LabelKey = "String.Disclaimer.VerifitAssistedProbeTubePlacement.Line1", Level = 1
                },
                new NumberedMessage("String.Disclaimer.VerifitAssistedProbeTubePlacement.Line2"),
                new NumberedMessage("String.Disclaimer.VerifitAssistedProbeTubePlacement.Line3")
            };
        }

        protected override void AddCommands()
        {
            // The base commands are added first, so the suppress command comes after them in the
            // Commands list.
            base.AddCommands();

            if (IsFeatureEnabled(FeatureName.UpdateVerifitCommands))
                Commands.Add(SuppressDialogCommand);
        }
    }
}
