using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;

namespace Phoenix.RemoteAssistance.Tests;

[Collection("Start")]
public class VisitEndedByTheWearerTests
{
    /// <summary>
    /// The hearing-aid user ends the visit from the phone: the app sends its end of the visit on the visit's channel (as
    /// the phone's visit status service does) and the fitter's side takes it; the fitter's visit goes on until turned off.
    /// </summary>
    [Fact]
    public void AVisitEndedFromThePhoneReachesTheFitter()
    {
        var states = RemoteFittingSessionFlowTests.RunSession((app, events, waitFor) =>
        {
            app.Send("VisitStatus", "ManageVisit", "EndedByEndUser");
            waitFor(s => s is VisitState);
        });

        Assert.Equal("OffState", states.Last());
    }
}
