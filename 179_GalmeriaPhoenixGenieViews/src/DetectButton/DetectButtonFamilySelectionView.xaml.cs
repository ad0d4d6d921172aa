/*
 * Code-behind for the detect button's family-selection view; constructing it only loads its XAML
 * layout.
 */
namespace Galmeria.Phoenix.GenieViews.DetectButton
{
    using System.Windows.Controls;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    ///   Interaction logic for DetectButtonFamilySelectionView.xaml.
    /// </summary>

    public partial class DetectButtonFamilySelectionView : PhoenixViewBase
    {
        public DetectButtonFamilySelectionView()
        {
            // Must run in the constructor so named elements exist once it returns.
            InitializeComponent();
        }
    }
}
