/*
 * Task pane view that, on registration, calls RemoveRegisteredView with the host view's name
 * before registering through the base.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TaskPane
{
    public partial class TaskPaneView : PhoenixViewBase
    {
        public TaskPaneView()
        {
            InitializeComponent();
        }

        public override void Register(IHost host)
        {
            // The null-conditional passes null when the host has no view, and this call runs
            // before base registration.
            RemoveRegisteredView(host.View?.Name);
            base.Register(host);
        }
    }
}
