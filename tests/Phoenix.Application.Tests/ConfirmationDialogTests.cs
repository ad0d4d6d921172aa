using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class ConfirmationDialogTests
{
    /// <summary>The confirmation's WPF view (179's AcceptNewSelectionView, registered by the Windows build only).</summary>
    private sealed class DialogStandIn : IView
    {
        public IViewModel ViewModel { get; set; }
        public string Name { get; set; }
        public bool LogicalChildrenHidden { get; set; }
    }

    [Fact]
    public void AConfirmationWithACloseCommandRunsTheChosenCommandOnceAndTheCloseCommandWhenClosedWithoutAChoice()
    {
        var container = StartComposition.Compose();
        try
        {
            // 179's instrument selection asks whether to keep a new selection: Yes, No or Cancel under a token, with Cancel
            // run when the dialog is closed without a choice. The confirmation service fills the view model of the view it
            // builds and hands the view to the confirmation controller (the view model support is the WPF build's).
            var chosen = new List<string>();
            var confirmations = container.Resolve<IConfirmationController>();
            ConfirmationDialogViewModelBase Show(Guid token)
            {
                var viewModel = new ConfirmationDialogViewModelBase { DesiredViewName = token.ToString() };
                viewModel.InitializeConfirmation(new ConfirmationData
                {
                    Commands = new Dictionary<string, Action>
                    {
                        { "Yes", () => chosen.Add("Yes") },
                        { "No", () => chosen.Add("No") },
                        { "Cancel", () => chosen.Add("Cancel") },
                    },
                    DefaultKeyCommandOnClose = "Cancel",
                });
                confirmations.ActivateConfirmation(new DialogStandIn { Name = "AcceptNewSelection", ViewModel = viewModel }, null, true);
                return viewModel;
            }

            // The user picks Yes.
            var answered = Show(Guid.NewGuid());
            answered.Commands.Single(command => command.Id == "Yes").Execute(null);
            Assert.Equal(new[] { "Yes" }, chosen);
            Assert.NotNull(answered.DialogResult);

            // The dialog is closed without a choice.
            chosen.Clear();
            var token = Guid.NewGuid();
            var closed = Show(token);
            confirmations.CloseConfirmations(token);
            Assert.Equal(new[] { "Cancel" }, chosen);
            Assert.NotNull(closed.DialogResult);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void APayloadCommandMappedOntoAConfirmationRunsWithItsPayload()
    {
        var container = StartComposition.Compose();
        try
        {
            // The confirmation service hands payload commands to the dialog's view model through the mapper.
            var received = new List<object>();
            var viewModel = new ConfirmationDialogViewModelBase();
            ((ICommandsMapper)viewModel).MapCommandsWithUserDefinedActions(null, new Dictionary<string, Action<object>> { { "Ok", received.Add } });

            viewModel.Commands.Single(command => command.Id == "Ok").Execute("chosen");

            Assert.Equal(new object[] { "chosen" }, received);
            Assert.NotNull(viewModel.DialogResult);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
