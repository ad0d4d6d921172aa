/*
 * Uses scroll events to record on the view model whether the license is scrolled to its end and
 * whether it ever was.
 */
using System.Windows.Controls;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for LicenseView.xaml
    /// </summary>
    public partial class LicenseView : UserControl
    {
        public LicenseView()
        {
            InitializeComponent();
        }

        public void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                var viewModel = this.DataContext as MainViewModel;
                viewModel.IsAtLicenseBottom = scrollViewer.ScrollableHeight == 0;
                if (scrollViewer.ScrollableHeight != 0)
                {
                    // Any offset within 10 units of the end counts: with ScrollableHeight 500, an
                    // offset of 490 qualifies. Scrolling back clears IsAtLicenseBottom but never
                    // HasBeenAtTheBottom.
                    if (e.VerticalOffset >= scrollViewer.ScrollableHeight - 10)
                    {
                        viewModel.HasBeenAtTheBottom = true;
                        viewModel.IsAtLicenseBottom = true;
                    }
                }
            }
        }
    }
}
