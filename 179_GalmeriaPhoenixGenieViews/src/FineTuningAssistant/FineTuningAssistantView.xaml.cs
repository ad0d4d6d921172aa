/*
 * A PhoenixTool subclass like the view above, whose constructor just loads its own XAML markup.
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
    /// FineTuningAssistantView.xaml 的交互逻辑
    /// </summary>
    public partial class FineTuningAssistantView : PhoenixTool
    {
        public FineTuningAssistantView()
        {
            // Generated from the XAML, this creates the named elements, so it must precede any
            // code using them.
            InitializeComponent();
        }
    }
}
