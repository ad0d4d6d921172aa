/*
 * Same pattern as the other view: code-behind that only loads the paired XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLoggingConfiguration
{
    /// <summary>
    /// Interaction logic for DataLoggingConfigurationView.xaml
    /// </summary>
    public partial class DataLoggingConfigurationView : PhoenixViewBase
    {
        public DataLoggingConfigurationView()
        {
            
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
