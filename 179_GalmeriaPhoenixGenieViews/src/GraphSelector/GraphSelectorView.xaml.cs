/*
 * WPF code-behind for the current graph selector view; its layout comes from the paired XAML
 * markup.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.GraphSelector
{
    public partial class GraphSelectorView : PhoenixViewBase
    {
        public GraphSelectorView()
        {
            // Builds the markup's elements, which exist only after this call.
            this.InitializeComponent();
        }
    }
}
