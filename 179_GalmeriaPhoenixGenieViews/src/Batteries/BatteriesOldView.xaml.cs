/*
 * A WPF view deriving from PhoenixTool; its only logic is loading its XAML-defined content.
 */
using System.Windows;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Batteries
{
    /// <summary>
    /// Interaction logic for BatteriesOldView.xaml
    /// </summary>
    public partial class BatteriesOldView : PhoenixTool
    {
        public BatteriesOldView()
        {
            // Builds the XAML-declared elements; without it the view stays empty.
            InitializeComponent();
        }
    }
}
