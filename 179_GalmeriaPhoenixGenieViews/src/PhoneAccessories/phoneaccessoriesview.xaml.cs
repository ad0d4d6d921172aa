namespace Galmeria.Phoenix.GenieViews.PhoneAccessories
{
    /// <summary>
    /// Interaction logic for PhoneAccessoriesView.xaml
    /// </summary>
    public partial class PhoneAccessoriesView
    {
        /// <summary>
        /// TabPanelViewBase is inherited through the XAML root element, so this partial declaration
        /// omits it.
        /// </summary>
        public PhoneAccessoriesView()
        {
            InitializeComponent();
        }
    }
}
