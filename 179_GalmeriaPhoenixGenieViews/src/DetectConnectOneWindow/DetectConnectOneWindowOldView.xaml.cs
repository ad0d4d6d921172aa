/*
 * Code-behind for the DetectConnectOneWindowOldView dialog. After the XAML is built, it creates a
 * DefaultRenderNotifier over itself and exposes it through INotifiableView.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DetectConnectOneWindowOldView.xaml
    /// </summary>
    public partial class DetectConnectOneWindowOldView : PhoenixDialogBase, INotifiableView
    {
        public IRenderNotifier RenderNotifier { get; }

        public DetectConnectOneWindowOldView()
        {
            InitializeComponent();
            RenderNotifier = new DefaultRenderNotifier(this);
        }
    }
}
