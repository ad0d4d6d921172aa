/*
 * Code-behind for a WPF dialog that derives from PhoenixDialogBase and has its content declared
 * entirely in the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.EvtenoInfoDialog
{
	/// <summary>
	/// Interaction logic for EvtenoInfoView.xaml
	/// </summary>
	public partial class EvtenoInfoView : PhoenixDialogBase
    {
        #region Constructor
        public EvtenoInfoView()
        {
            // Loads the markup-defined visual tree, so any code added to this constructor must
            // come after this call.
            this.InitializeComponent();
        }
        #endregion
    }
}
