/*
 * WPF code-behind that builds this view from its paired XAML markup.
 */
using System.Windows;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    /// <summary>
    /// BimodalOldView.xaml 的交互逻辑
    /// </summary>
    public partial class BimodalOldView
    {
        public BimodalOldView()
        {
            // Loads the XAML; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
