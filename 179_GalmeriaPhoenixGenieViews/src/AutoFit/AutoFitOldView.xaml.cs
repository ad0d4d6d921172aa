/*
 * Backs a WPF view whose only behaviour is loading its XAML-declared content when it is
 * constructed.
 */
namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    using System.Windows;

    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for AutoFitOldView.xaml
    /// </summary>
    public partial class AutoFitOldView : PhoenixDialogBase
    {
        public AutoFitOldView()
        {
            // Builds the markup-declared element tree, so named elements stay null until this
            // runs.
            this.InitializeComponent();
        }
    }
}
