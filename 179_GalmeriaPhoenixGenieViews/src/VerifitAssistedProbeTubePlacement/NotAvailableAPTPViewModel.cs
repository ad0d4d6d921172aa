/*
 * View model for the dialog shown when assisted probe tube placement is not available. After base
 * initialization it fills MessageLines with three localized lines, and the middle line runs the
 * OpenWebsite command with the user-guide link. When the RemoteSupport feature is enabled, it also
 * adds a Close command that sets DialogResult to true. When the feature is off, blank messages
 * separate the lines and no Close command is added here. In that case the module supplies an Ok
 * command when it shows the dialog.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using System.Windows.Input;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    [Export(new[] { typeof(NotAvailableAPTPViewModel) })]
    public class NotAvailableAPTPViewModel : ConfirmationDialogViewModelBase
    {
        // Bound by the view and filled during Initialize, which runs after the base
        // initialization.
        public UICollection<UIDataItem> MessageLines { get; } = new UICollection<UIDataItem>();

        [ImportingConstructor]
        public NotAvailableAPTPViewModel(IViewModelSupport viewModelSupport) :
            base(viewModelSupport)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            SetMessageLines();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // The Close command exists only with RemoteSupport on, so the feature flag decides
            // which buttons the dialog offers.
            if (IsFeatureEnabled(FeatureName.RemoteSupport))
            {
                Commands.Add(new UICommand(ExecuteClose, () => true)
                {
                    Id = Constants.CommandCreateUiCommands.Close,
                    LabelKey = R.String.Common.Command.Close.Label,
                    IsPreferred = IsFeatureEnabled(FeatureName.RemoteSupport),
                });
            }
        }

        private void ExecuteClose()
        {
            DialogResult = true;
        }

        private void SetMessageLines()
        {
            // The link is resolved once at initialization and captured by the message action
            // below, so clicking that line opens the link localized at that time.
            var userGuideWebsiteLink = GetLocalizedString(R.String.VerifitAssistedProbeTubePlacement.Website.Link);

            if (IsFeatureEnabled(FeatureName.RemoteSupport))
            {
                MessageLines.AddRange(new[]
                {
                    new Message {LabelKey = R.String.VerifitAssistedProbeTubePlacement.NotAvailable.Line1, Level = 1},
                    new Message(() => ((ICommand)GetCommand(Constants.CommandCreateUiCommands.OpenWebsite)).Execute(userGuideWebsiteLink)) {LabelKey = R.String.VerifitAssistedProbeTubePlacement.NotAvailable.Line2, Level = 1},
                    new Message {LabelKey = R.String.VerifitAssistedProbeTubePlacement.NotAvailable.Line3, Level = 1},
                });
            }
            else
            {
                // The Message.Empty entries add blank lines between the three text lines, for the
                // view registered when RemoteSupport is off.
                MessageLines.AddRange(new[]
                {
                    new Message {LabelKey = R.String.VerifitAssistedProbeTubePlacement.NotAvailable.Line1, Level = 1},
                    Message.Empty,
                    new Message(() => ((ICommand)GetCommand(Constants.CommandCreateUiCommands.OpenWebsite)).Execute(userGuideWebsiteLink)) {LabelKey = R.String.VerifitAssistedProbeTubePlacement.NotAvailable.Line2, Level = 1},
                    Message.Empty,
                    new Message {LabelKey = R.String.VerifitAssistedProbeTubePlacement.NotAvailable.Line3, Level = 1},
                });
            }
        }
    }
}
