/*
 * View model for a modal introduction dialog that shows three localized text lines and offers Ok
 * and Help buttons. Lines are filled in Initialize after the base setup; Ok closes the dialog with
 * a true result, and Help forwards a help topic key to a separately registered command.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    [Export(typeof(InSituAudiometryIntroductionDialogViewModel))]
    public class InSituAudiometryIntroductionDialogViewModel : PhoenixViewModelBase
    {
        public UICollection<UIDataItem> Lines { get; private set; }

        [ImportingConstructor]
        public InSituAudiometryIntroductionDialogViewModel(IViewModelSupport viewModelSupport): base(viewModelSupport)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // Lines stays null until this runs, so a bound view sees the text only after
            // Initialize.
            SetLines();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            Commands.Add(new UICommand(OkAction, () => true) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label" });
            Commands.Add(new UICommand(OpenHelpAction, () => true) { Id = "Help", LabelKey = "String.Common.Command.Help.Label", Alignment = ButtonAlignment.Left });
        }

        private void SetLines()
        {
            Lines = new UICollection<UIDataItem>
            {
                new UIDataItem { LabelKey = "String.InSituAudiometry.IntroductionDialog.Line1" },
                new UIDataItem { LabelKey = "String.InSituAudiometry.IntroductionDialog.Line2" },
                new UIDataItem { LabelKey = "String.InSituAudiometry.IntroductionDialog.Line3" }
            };
        }

        private void OkAction()
        {
            DialogResult = true;
        }

        private void OpenHelpAction()
        {
            // The null-conditional call makes Help do nothing when no OpenHelp command is
            // registered.
            GetCommand("OpenHelp")?.Execute("Help.54_Fitting_InSituAudiometry");
        }
    }
}
