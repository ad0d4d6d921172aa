using System.Windows;

namespace Galmeria.Phoenix.GenieViews.Verifit
{
    /// <summary>
    /// Interaction logic for VerifitView
    /// </summary>
    public partial class VerifitView : Galmeria.Phoenix.CommonUI.PhoenixWizardDialog
    {
        /// <summary>
        /// ctor
        /// </summary>
        public VerifitView()
        {
            // InitializeComponent loads the wizard layout; named controls and pages stay null
            // until this call runs.
            InitializeComponent();
        }
    }
}
