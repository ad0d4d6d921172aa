using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.InAppNotifications.Core.ViewModels;

namespace Syrora.OneApp.Module.InAppNotifications.UI.Views;

public partial class InAppNotificationsView : OneAppContentPage
{
    /// <summary>
    /// The list of marketing messages; a tapped message opens its details.
    /// </summary>
    public InAppNotificationsView(InAppNotificationsViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
