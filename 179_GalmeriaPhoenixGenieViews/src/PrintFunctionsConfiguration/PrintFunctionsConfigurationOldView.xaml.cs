/*
 * Code-behind for a dialog built on PhoenixDialogBase. Its constructor adds nothing beyond loading
 * the layout declared in the paired XAML file.
 */
using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration
{
    /// <summary>
    /// PrintFunctionsConfigurationOldView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintFunctionsConfigurationOldView : PhoenixDialogBase
    {
        public PrintFunctionsConfigurationOldView() 
        {
            InitializeComponent();
        }
    }
}
