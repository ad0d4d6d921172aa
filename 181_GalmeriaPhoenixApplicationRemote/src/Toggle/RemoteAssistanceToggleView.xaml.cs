/*
 * Code-behind for a view based on PhoenixViewBase, with no logic beyond loading its XAML.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Toggle {
    using Galmeria.Phoenix.CommonUI;

    public partial class RemoteAssistanceToggleView : PhoenixViewBase {

        public RemoteAssistanceToggleView() {
            // Builds the elements declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
