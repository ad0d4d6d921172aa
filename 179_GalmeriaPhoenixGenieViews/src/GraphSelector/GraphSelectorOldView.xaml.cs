/*
 * WPF code-behind for a view whose layout comes from its XAML markup, with no added logic.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.GraphSelector
{
    public partial class GraphSelectorOldView : PhoenixViewBase
    {
        public GraphSelectorOldView()
        {
            // Generated from the XAML file; builds and wires up the markup's elements.
            this.InitializeComponent();
        }
    }
}
