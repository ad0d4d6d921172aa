using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade.Local
{
    /// <summary>
    /// The firmware upgrade wizard's navigation bar; its style shows the save and cancel buttons through
    /// SaveCancelVisibility (collapsed until the finish step's trigger sets it).
    /// </summary>
    public class HiFirmwareUpgradeWizardNavigationControl : Control
    {
        public static readonly DependencyProperty SaveCancelVisibilityProperty =
            DependencyProperty.Register(nameof(SaveCancelVisibility), typeof(Visibility), typeof(HiFirmwareUpgradeWizardNavigationControl),
                new PropertyMetadata(Visibility.Collapsed));

        public Visibility SaveCancelVisibility
        {
            get => (Visibility)GetValue(SaveCancelVisibilityProperty);
            set => SetValue(SaveCancelVisibilityProperty, value);
        }
    }
}
