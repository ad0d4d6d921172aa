using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class WaitScreenTests
{
    /// <summary>The wait screen's WPF view (179's EntertainmentView, registered by the Windows build only).</summary>
    private sealed class DialogStandIn : IView
    {
        public IViewModel ViewModel { get; set; }
        public string Name { get; set; }
        public bool LogicalChildrenHidden { get; set; }
    }

    [Fact]
    public void AWaitScreenShownAsConfirmationClosesWhenTheViewControllerClosesItsView()
    {
        var container = StartComposition.Compose();
        try
        {
            // 174's in-situ exit guard has the confirmation service show its wait screen through the confirmation controller and
            // closes it by name through the view controller. The view model as 179's module configures it: no close signal, so
            // no wait indicator (the view model support is the WPF build's).
            const string viewName = "ExitInSituModeEntertainmentView";
            var viewModel = new EntertainmentViewModel(new Lazy<IWaitIndicator>(() => null), null);
            var confirmations = container.Resolve<IConfirmationController>();
            confirmations.ActivateConfirmation(new DialogStandIn { Name = viewName, ViewModel = viewModel }, null, true);
            Assert.False(confirmations.CanShowConfirmation(viewName));

            container.Resolve<IViewController>().CloseView(viewName);
            Assert.True(viewModel.DialogResult);
            Assert.True(confirmations.CanShowConfirmation(viewName));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
