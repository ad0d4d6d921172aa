namespace Galmeria.Phoenix.GenieViews.TVAccessories
{
    /// <summary>
    /// Interaction logic for TVAccessoriesOldView.xaml
    /// </summary>
    public partial class TVAccessoriesOldView
    {
        /// <summary>
        /// Base class PhoenixDialogBase comes from the XAML root, not from this partial class
        /// declaration.
        /// </summary>
        public TVAccessoriesOldView()
        {
            InitializeComponent();
        }
    }
}
