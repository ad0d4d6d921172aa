using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Phoenix.Application.Tests;

/// <summary>
/// What the detect/connect window (179) and the personal profile import, from the start's container: the smart speaker
/// messages of a wireless detection that finds nothing, the custom instrument's wrong-side check, the questionnaires manager.
/// </summary>
[Collection("Start")]
public class DetectConnectWindowJoinTests
{
    private static HipcConfiguration Instrument(params (string Name, string Value)[] properties)
        => new() { Properties = properties.Select(p => (PropertyBase)new StringProperty(p.Name, p.Value)).ToArray() };

    [Fact]
    public void TheSmartSpeakerMessagesFollowTheSessionsInstrumentsAndTheQuestionnairesManagerResolves()
    {
        var container = StartComposition.Compose();
        try
        {
            var provider = container.Resolve<ISmartSpeakerModuleInfoProvider>();
            foreach (var (sessionId, module) in new[] { ("without-module", (SmartSpeakerModuleData)null), ("with-module", new SmartSpeakerModuleData()) })
            {
                Assert.True(container.Resolve<ISessionStorage>().TryGetOrCreateSessionForWrite(sessionId, out var create));
                using (create)
                {
                    create.Session.SessionId = sessionId;
                    create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData>
                    {
                        Left = new InstrumentSelectionData { InstrumentKey = Instrument(), SmartSpeakerModuleData = module }
                    };
                    create.Commit();
                }
            }

            string[] MessagesOf(string sessionId)
            {
                container.Resolve<IFittingContextController>().SetNewContext(new FittingContext(new OfficeConnectionKey { ConnectionData = "standalone" }, null, sessionId));
                return provider.GetSmartSpeakerMessages().Select(m => m.LabelKey).ToArray();
            }

            Assert.Empty(MessagesOf("without-module"));
            Assert.Equal(new[] { "String.ConnectDetect.Wireless.SmartSpeaker.Missing" }, MessagesOf("with-module"));
            // The personal profile's questionnaires (205's contract) are the business logic's manager.
            Assert.Equal("QuestionnairesManager", container.Resolve<IQuestionnairesManager>().GetType().Name);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>
    /// The right instrument's smart speaker module is changed, so the handler disconnects the right side; the fitter connects it
    /// again; then the left module is changed: only the left side is disconnected, not the reconnected right one.
    /// </summary>
    [Fact]
    public void ASmartSpeakerModuleChangeDisconnectsOnlyItsSideAfterTheOtherSideWasReconnected()
    {
        var container = StartComposition.Compose();
        try
        {
            var handler = container.Resolve<IEnumerable<IPhoenixModule>>().OfType<Galmeria.Phoenix.CommonUI.Support.ConnectDetect.SmartSpeakerModuleEventHandler>().Single();
            handler.Initialize();
            var sessionId = container.Resolve<IFittingSupport>().SessionId;
            var broker = container.Resolve<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>();

            broker.SmartSpeakerModuleChanged(sessionId, StrictSide.Right);
            Assert.True(SpinWait.SpinUntil(() => handler.DisconnectedSides.Contains(StrictSide.Right), TimeSpan.FromSeconds(10)));
            // 179's connection module tells that the right instrument is connected again.
            container.Resolve<IEventAggregator>().Publish(new ConnectedSidesChangedEvent
            {
                FittingSessionId = sessionId, OldSides = new[] { StrictSide.Left }, NewSides = new[] { StrictSide.Left, StrictSide.Right }
            });
            SpinWait.SpinUntil(() => !handler.DisconnectedSides.Contains(StrictSide.Right), TimeSpan.FromSeconds(5));
            broker.SmartSpeakerModuleChanged(sessionId, StrictSide.Left);
            Assert.True(SpinWait.SpinUntil(() => handler.DisconnectedSides.Contains(StrictSide.Left), TimeSpan.FromSeconds(10)));

            Assert.Equal(new[] { StrictSide.Left }, handler.DisconnectedSides);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>
    /// The connection module (179) keeps the previous selection in a temporary session; that session is closed elsewhere, the
    /// fitting session is loaded again, and the next update starts a new previous-selection session.
    /// </summary>
    [Fact]
    public void APreviousSelectionSessionClosedElsewhereIsStartedAgainAfterTheFittingSessionIsLoaded()
    {
        var container = StartComposition.Compose();
        try
        {
            var connection = new OfficeConnectionKey { ConnectionData = "standalone" };
            container.Resolve<Galmeria.Phoenix.BusinessLogic.SessionManager.ISessionManager>().StartFittingSession("fitting", connection.ToString(), "1.0.0");
            container.Resolve<IFittingContextController>().SetNewContext(new FittingContext(connection, null, "fitting"));
            var sourceSessions = container.Resolve<Galmeria.Phoenix.CommonUI.Support.TransferSettings.ITransferSettingsSourceSessionManager>();
            var temporarySessions = container.Resolve<ITemporarySessionManager>();
            bool IsPreviousSelection(TemporarySessionId id) => id.Owner == TemporarySessionOwner.CommonOwners.PreviousSelection;

            sourceSessions.UpdateTemporarySessionsStoringPreviousSelection();
            temporarySessions.CloseTemporarySession(temporarySessions.ActiveTemporarySessions.Single(IsPreviousSelection));
            container.Resolve<IEventAggregator>().Publish(new SessionDataLoadedEvent { FittingSessionId = "fitting" });
            sourceSessions.UpdateTemporarySessionsStoringPreviousSelection();

            Assert.Single(temporarySessions.ActiveTemporarySessions, IsPreviousSelection);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>
    /// The connection module (179) is asked for the conflict decision while a detection runs; the conflict step is aborted
    /// before the detection ends, so the collection ends with the abort of both sides.
    /// </summary>
    [Fact]
    public async Task AConflictCollectionAbortedWhileTheDetectionRunsEndsWithTheAbort()
    {
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            var module = container.Resolve<IEnumerable<IPhoenixModule>>().OfType<Galmeria.Phoenix.GenieViews.ConnectionModule>().Single();
            module.Initialize();
            var events = container.Resolve<IEventAggregator>();

            events.Publish(new DetectionStartedEvent { FittingSessionId = "other" });
            var collect = module.Collect("other", new Galmeria.Phoenix.BusinessLogic.DetectConnectManager.ConnectionConflicts { ConnectInfo = new Sideable<Galmeria.Phoenix.BusinessLogic.DetectConnectManager.ConnectInfo>() });
            events.Publish(new ConnectionConflictsAbortRequestedEvent());
            events.Publish(new DetectionCompletedEvent { FittingSessionId = "other" });

            var decision = await collect.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.True(decision.SideDecisions.Left.IsAborted && decision.SideDecisions.Right.IsAborted);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    [Fact]
    public void ACustomInstrumentBuiltForOneEarIsOnTheWrongSideOnlyWhenFittedToTheOther()
    {
        InstrumentData Fitted(string style, StrictSide side) => new(Array.Empty<Lazy<Galmeria.Phoenix.CommonUI.IInputConverter>>(),
            new InstrumentKey { InstrumentId = Instrument(("HIPC.Style", style), ("HIPC.EarSidePhysical", "HIPC.EarSidePhysical.Right")) },
            "channel", false, true, false, true) { FittedSide = side };

        Assert.True(Fitted("HIPC.Style.ITC", StrictSide.Left).CustomStyleWrongSide());
        Assert.False(Fitted("HIPC.Style.ITC", StrictSide.Right).CustomStyleWrongSide());
        Assert.False(Fitted("HIPC.Style.BTE13M", StrictSide.Left).CustomStyleWrongSide());
    }
}
