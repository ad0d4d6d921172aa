using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators
{
    /// <summary>
    /// Interaction logic for ButtonsAndIndicatorsView.xaml
    /// </summary>
    public partial class ButtonsAndIndicatorsView : PhoenixTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonsAndIndicatorsView"/> class. 
        /// </summary>
        public ButtonsAndIndicatorsView()
        {
            // Loads the layout from ButtonsAndIndicatorsView.xaml; named elements are only
            // assigned once this call returns, so keep it first.
            InitializeComponent();
        }
    }
}
