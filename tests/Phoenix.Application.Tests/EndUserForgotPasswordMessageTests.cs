using DryIoc;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectErrorMessageBuilder;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Phoenix.Application.Tests;

/// <summary>
/// The end user's region check answering a forgotten password takes the fitter back to the connect view (181's state
/// controller) with EndUserForgotPassword, whose error line (the log-to-cloud view, WPF) the start's message builder gives.
/// </summary>
[Collection("Start")]
public class EndUserForgotPasswordMessageTests
{
    [Fact]
    public void TheConnectViewShowsNoErrorForTheEndUsersForgottenPassword()
    {
        var container = StartComposition.Compose();
        try
        {
            Assert.Equal(string.Empty, container.Resolve<IRemoteAssistanceConnectErrorMessageBuilder>()
                .Build(RemoteAssistanceCloudOperationResult.EndUserForgotPassword, true));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
