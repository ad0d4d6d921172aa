/*
 * Code-behind for a WPF tool view whose whole layout comes from its paired XAML markup.
 */
using System.Windows.Controls;
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    public partial class InstrumentSelectionOldView : PhoenixTool
    {
        public InstrumentSelectionOldView()
        {
            // Builds the controls declared in the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
