#nullable disable
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Services; (no part holds this namespace; nothing used from it)

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    public partial class RemoteAssistanceSessionFinalizationIndicatorView : PhoenixDialogBase
    {
        /// <summary>
        /// Code-behind for the dialog shown while a remote assistance session is being finalized;
        /// behavior lives in the compiled layout.
        /// </summary>
        public RemoteAssistanceSessionFinalizationIndicatorView()
        {
            // Loads the XAML layout; without this call the dialog shows no content.
            InitializeComponent();
        }
    }
}
