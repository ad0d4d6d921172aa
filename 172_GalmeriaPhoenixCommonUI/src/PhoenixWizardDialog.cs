using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Dialog that leads through the steps of a task (AutoFit, firmware upgrade, transfer settings, demo, REM
    /// verification); its view model holds the steps. A wizard page may state its window settings in the form of a
    /// window: SizeToContent (of every dialog) and <see cref="ResizeMode"/> are the dialog's own sizing
    /// (<see cref="PhoenixDialogBase.DialogSizeToContent"/>, <see cref="PhoenixDialogBase.CanResize"/>), the start
    /// location and window style are kept for the window that hosts the dialog.
    /// </summary>
    public class PhoenixWizardDialog : PhoenixDialogBase
    {
        public static readonly DependencyProperty WindowStartupLocationProperty =
            DependencyProperty.Register(nameof(WindowStartupLocation), typeof(WindowStartupLocation), typeof(PhoenixWizardDialog), new PropertyMetadata(WindowStartupLocation.CenterOwner));

        public static readonly DependencyProperty WindowStyleProperty =
            DependencyProperty.Register(nameof(WindowStyle), typeof(WindowStyle), typeof(PhoenixWizardDialog), new PropertyMetadata(WindowStyle.None));

        /// <summary>
        /// Whether the user may resize the dialog: <see cref="System.Windows.ResizeMode.NoResize"/> and
        /// <see cref="System.Windows.ResizeMode.CanMinimize"/> turn <see cref="PhoenixDialogBase.CanResize"/> off.
        /// </summary>
        public ResizeMode ResizeMode
        {
            get => CanResize ? ResizeMode.CanResize : ResizeMode.NoResize;
            set => CanResize = value == ResizeMode.CanResize || value == ResizeMode.CanResizeWithGrip;
        }

        /// <summary>
        /// Where the hosting window opens.
        /// </summary>
        public WindowStartupLocation WindowStartupLocation
        {
            get => (WindowStartupLocation)GetValue(WindowStartupLocationProperty);
            set => SetValue(WindowStartupLocationProperty, value);
        }

        /// <summary>
        /// Border style of the hosting window.
        /// </summary>
        public WindowStyle WindowStyle
        {
            get => (WindowStyle)GetValue(WindowStyleProperty);
            set => SetValue(WindowStyleProperty, value);
        }
    }
}
