/*
 * Code-behind for a dialog on PhoenixDialogBase. Its constructor only loads the layout declared in
 * the paired XAML file.
 */
using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration
{
    /// <summary>
    /// PrintFunctionsConfigurationView.xaml 的交互逻辑
    /// </summary>
    public partial class PrintFunctionsConfigurationView : PhoenixDialogBase
    {
        public PrintFunctionsConfigurationView()
        {
            InitializeComponent();
        }
	}
}
