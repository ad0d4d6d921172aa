namespace Galmeria.Phoenix.GenieViews.TVAccessories
{
    /// <summary>
    /// Interaction logic for TVAccessoriesView.xaml
    /// </summary>
    public partial class TVAccessoriesView
    {
        /// <summary>
        /// The XAML root sets TabPanelViewBase as base class; this partial declares none.
        /// </summary>
        public TVAccessoriesView()
        {
            InitializeComponent();
        }
    }
}
