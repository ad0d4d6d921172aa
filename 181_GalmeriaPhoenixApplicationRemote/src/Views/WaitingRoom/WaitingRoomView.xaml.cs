using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.WaitingRoom
{
    /// <summary>
    /// A WaitingRoomView class shows the waiting room of a remote session.
    /// </summary>
    public partial class WaitingRoomView: PhoenixViewBase
    {
        /// <summary>
        /// Create a new instance of the WaitingRoomView object.
        /// </summary>
        public WaitingRoomView()
        {
            // The XAML content is built here; until this call runs, the view has no visual
            // children to show or bind.
            InitializeComponent();
        }
    }
}
