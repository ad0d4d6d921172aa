/*
 * WPF view code-behind whose only work is loading the layout declared in its paired XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLoggingConfiguration
{
    /// <summary>
    /// Interaction logic for DataLoggingConfigurationOldView.xaml
    /// </summary>
    public partial class DataLoggingConfigurationOldView : PhoenixViewBase
    {
        public DataLoggingConfigurationOldView()
        {
            // Without this call, the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
