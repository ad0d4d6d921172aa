namespace Galmeria.Phoenix.GenieViews.PhoneAccessories
{
    /// <summary>
    /// Interaction logic for PhoneAccessoriesOldView.xaml
    /// </summary>
    public partial class PhoneAccessoriesOldView
    {
        /// <summary>
        /// Changing the base class must happen in the XAML root, since this partial names none.
        /// </summary>
        public PhoneAccessoriesOldView()
        {
            InitializeComponent();
        }
    }
}
