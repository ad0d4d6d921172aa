namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for PersonalProfileView.xaml
    /// </summary>
    public partial class PersonalProfileView : PhoenixTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PersonalProfileView"/> class.
        /// </summary>
        public PersonalProfileView()
        {
            // Loads the XAML markup, which adds no child elements, so everything shown comes from
            // the PhoenixTool base.
            this.InitializeComponent();
        }
    }
}
