using System.Windows;
using Galmeria.Phoenix.ApplicationService.Firmware.Upgrade.Enums;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// A fine-tuning tab hosting a panel; the firmware upgrade wizard's finish step reads from it whether to draw a
    /// solid background and the stage the upgrade has reached.
    /// </summary>
    public class FineTuningTabView : TabPanelViewBase
    {
        public static readonly DependencyProperty UseSolidBackgroundProperty =
            DependencyProperty.Register(nameof(UseSolidBackground), typeof(bool), typeof(FineTuningTabView), new PropertyMetadata(false));

        public static readonly DependencyProperty UpgradeStageProperty =
            DependencyProperty.Register(nameof(UpgradeStage), typeof(FirmwareUpgradeStage?), typeof(FineTuningTabView), new PropertyMetadata(null));

        public bool UseSolidBackground
        {
            get => (bool)GetValue(UseSolidBackgroundProperty);
            set => SetValue(UseSolidBackgroundProperty, value);
        }

        public FirmwareUpgradeStage? UpgradeStage
        {
            get => (FirmwareUpgradeStage?)GetValue(UpgradeStageProperty);
            set => SetValue(UpgradeStageProperty, value);
        }
    }
}
