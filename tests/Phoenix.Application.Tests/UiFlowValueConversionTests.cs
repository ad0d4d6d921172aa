using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectErrorMessageBuilder;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Syrora.AudiologyService;

namespace Phoenix.Application.Tests;

/// <summary>
/// Values one part passes into another part's conversion, from the start's container: the connect flow's binaural
/// conflicts, the remote-assistance error texts, the personal profile's ACT warning.
/// </summary>
[Collection("Start")]
public class UiFlowValueConversionTests
{
    [Fact]
    public void TheConnectFlowsProgramConflictReachesTheQuestionToTheUser()
    {
        var container = StartComposition.Compose();
        try
        {
            // The incompatible-settings module's dispatcher over the pre-processor, given the connect flow's program conflict.
            var dispatcher = new BinauralConflictsDispatcher(new Lazy<IBinauralConflictsPreProcessor>(() => container.Resolve<IBinauralConflictsPreProcessor>()));
            var asked = new List<Incompatibility>();
            dispatcher.UserDecisionRequested += (_, e) => asked.Add(e.ConflictToSolve);

            dispatcher.Process("session", new[] { BinauralSettingsType.ProgramsAssignment });

            Assert.Equal(new[] { Incompatibility.Programs }, asked);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void TheErrorDialogOfAFailedLoginTellsToTryLaterAndTheActWarningIsChecked()
    {
        var container = StartComposition.Compose();
        try
        {
            // The login delegate reports an unavailable sign-in service as B2CProblem; the dialog shows the timeout's text.
            var strings = container.Resolve<IPhoenixStringResolver>();
            Assert.Equal(strings.GetString("String.Ra.TryLater"),
                container.Resolve<IRemoteAssistanceConnectErrorMessageBuilder>().Build(RemoteAssistanceCloudOperationResult.B2CProblem, false));

            // The personal profile asks with Act when ACT is checked: a session without instruments warns of nothing.
            Assert.True(container.Resolve<ISessionStorage>().TryGetOrCreateSessionForWrite("profile", out var create));
            using (create)
            {
                create.Session.SessionId = "profile";
                create.Commit();
            }
            Assert.False(container.Resolve<IClinicalDataManager>().ShouldShowPersonalizationMethodWarning("profile", PersonalizationMethod.Act));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void TheAutoFitPrintsTargetCurvesShowTheTargets()
    {
        // The AutoFit print's configuration names its targets TargetMean70 and TargetWdrc; the curve factories ask each.
        Assert.Contains(UiCurveType.TargetResponse, SpeechmappingCurveTypeId.TargetMean70.ToCurveTypes());
        Assert.Contains(UiCurveType.TargetResponse, SpeechmappingCurveTypeId.TargetWdrc.ToCurveTypes());
    }
}
