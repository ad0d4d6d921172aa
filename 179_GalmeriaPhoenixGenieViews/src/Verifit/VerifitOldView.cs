using System.Windows;

namespace Galmeria.Phoenix.GenieViews.Verifit
{
    /// <summary>
    /// Interaction logic for VerifitOldView
    /// </summary>
    public partial class VerifitOldView : Galmeria.Phoenix.CommonUI.PhoenixDialogBase
    {
        /// <summary>
        /// ctor
        /// </summary>
        public VerifitOldView()
        {
            // InitializeComponent loads this dialog's layout, so it must run first; named controls
            // stay null until it has.
            InitializeComponent();
        }
    }
}
