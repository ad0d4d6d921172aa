/*
 * Code-behind for a view defined in XAML and derived from PhoenixViewBase, adding no logic beyond
 * loading its markup.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ReserveGain
{
    /// <summary>
    /// Interaction logic for ReserveGainViewOld.xaml
    /// </summary>
    public partial class ReserveGainViewOld : PhoenixViewBase
    {
        public ReserveGainViewOld()
        {
            // Loads the markup; any code added that touches named elements must come after this
            // call.
            InitializeComponent();
        }


    }
}
