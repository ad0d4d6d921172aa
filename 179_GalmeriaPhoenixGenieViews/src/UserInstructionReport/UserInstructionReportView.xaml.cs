/*
 * WPF code-behind for a report view deriving from PhoenixReportView, with its layout defined in
 * paired XAML.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport
{
    public partial class UserInstructionReportView : PhoenixReportView
    {
        public UserInstructionReportView()
        {
            // Builds the XAML-declared content; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
