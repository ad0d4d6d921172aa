/*
 * Code-behind whose only logic is a constructor that loads the view's XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AcousticsDropDownPanel
{
    /// <summary>
    /// Interaction logic for AcousticsDropDownView.xaml
    /// </summary>
    public partial class AcousticsDropDownView : PhoenixTool
    {
        public AcousticsDropDownView()
        {
            // Without this call, the elements declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
