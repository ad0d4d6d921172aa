/*
 * Pairs a details page with its view model: the constructor passes the model to the shared page
 * base, then builds the controls declared in markup.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.InAppNotifications.Core.ViewModels;

namespace Syrora.OneApp.Module.InAppNotifications.UI.Views;

public partial class InAppNotificationDetailsView : OneAppContentPage
{
    public InAppNotificationDetailsView([NotNull] InAppNotificationDetailsViewModel viewModel)
        : base(viewModel)
    {
        // The base constructor has already received the view model by the time the markup controls
        // are created here.
        InitializeComponent();
    }
}
