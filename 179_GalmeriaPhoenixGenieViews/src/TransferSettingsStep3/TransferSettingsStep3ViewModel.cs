/*
 * View model for the third transfer-settings step. Its only addition is a header command, which is
 * created in Initialize.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep3
{
    [Export(typeof(TransferSettingsStep3ViewModel), IsSingleton = false)]
    public class TransferSettingsStep3ViewModel: TransferSettingWizard.TransferSettingsStepViewModelBase
    {
        [ImportingConstructor]
        public TransferSettingsStep3ViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        /// <summary>
        /// Stays null until Initialize has run.
        /// </summary>
        public IUICommand HeaderCommand { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            // The execute action does nothing and the second delegate follows IsActive. The third
            // delegate always returns false.
            HeaderCommand = new UICommand(
                () => { },
                () => IsActive,
                () => false
            )
            {
                // These are lookup keys for the label text and the graphic, not the displayed
                // values.
                LabelKey = "String.TransferSettingsDialog.FinishCommandLabel",
                GraphicKey = "Step3"
            };
        }
    }
}
