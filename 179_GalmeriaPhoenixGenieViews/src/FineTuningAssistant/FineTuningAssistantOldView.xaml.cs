/*
 * WPF code-behind on PhoenixTool whose constructor only loads the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
// using Galmeria.Phoenix.BusinessLogic.EventBrokerInterface;
// using Galmeria.Phoenix.BusinessLogic.FineTuningAssistantManagerInterface;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FineTuningAssistant
{
    /// <summary>
    /// FineTuningAssistantOldView.xaml 的交互逻辑
    /// </summary>
    public partial class FineTuningAssistantOldView : PhoenixTool
    {
        public FineTuningAssistantOldView()
        {
            // Builds the XAML element tree; named controls stay null until this runs, so further
            // setup goes after it.
            InitializeComponent();
        }
    }
}
