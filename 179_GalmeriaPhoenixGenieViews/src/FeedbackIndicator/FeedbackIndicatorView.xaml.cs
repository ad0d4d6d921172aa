/*
 * Code-behind for a PhoenixViewBase view that adds no logic; its content is defined in the paired
 * XAML.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FeedbackIndicator
{
    /// <summary>
    /// Interaction logic for FeedbackIndicatorView.xaml
    /// </summary>
    public partial class FeedbackIndicatorView : PhoenixViewBase
    {
        public FeedbackIndicatorView()
        {
            // Builds this view's element tree from the XAML markup.
            InitializeComponent();
        }
    }
}
