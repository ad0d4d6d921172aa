/*
 * Code-behind for a PhoenixViewBase view; its constructor only builds the content declared in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AdditionalTools
{
    /// <summary>
    /// Interaction logic for AdditionalToolsView.xaml
    /// </summary>
    public partial class AdditionalToolsView : PhoenixViewBase
    {
        public AdditionalToolsView()
        {
            // Named XAML elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
