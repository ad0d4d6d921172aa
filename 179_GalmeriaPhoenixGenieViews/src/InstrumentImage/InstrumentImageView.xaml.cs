namespace Galmeria.Phoenix.GenieViews.InstrumentImage
{
    using System.Windows.Controls;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for InstrumentImageView.xaml.
    /// </summary>
    public partial class InstrumentImageView : PhoenixViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentImageView"/> class.
        /// </summary>
        public InstrumentImageView()
        {
            // InitializeComponent loads the XAML layout; without it the view shows nothing, and
            // every other behavior comes from PhoenixViewBase.
            InitializeComponent();
        }
    }
}
