/*
 * Demonstrates a sound indicator on a simulated instrument and checks both the instrument's memory
 * and the events raised. The test builds the device business logic with the shipped
 * indicator-demonstration configuration and connects the instrument. It then writes a fitting
 * session for the left side and a medium connection that binds that session to the connected port.
 * Both are committed before StartDemo is called. The test waits until the instrument's
 * demonstration byte holds the tone number and then compares the recorded start and completion
 * events.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class IndicatorDemonstrationTests
{
    private const string SessionId = "fitting-demo";

    /// <summary>
    /// A beep the audible-indicator views demonstrate plays the instrument's tone: the program-change beep, and the accessory's
    /// mobile ringtone (the incoming-call tone).
    /// </summary>
    [Theory]
    [InlineData("ProgramChangeBeep", 3)]
    [InlineData("MobileBeep", 4)]
    public async Task AnIndicatorIsDemonstratedOnTheConnectedInstrument(string indicatorId, int tone)
    {
        var broker = new RecordingEventBroker();
        var host = Composition.DeviceBusinessLogic(broker,
            new Dictionary<(string, string), XElement>()
            {
                [("IndicatorDemonstrationManager", "Configuration")] = ResponseTests.Shipped("IndicatorDemonstrationManager"),
                [("IndicatorDemonstrationManager", "SpokenNotificationLanguages")] = ResponseTests.Shipped("IndicatorDemonstrationManager", "SpokenNotificationLanguages"),
            });
        // The port returned here is the one the medium connection below records as the left
        // instrument's communication port.
        var port = await host.ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive);
        var storage = host.Get<ISessionStorage>();
        var mediumStorage = host.Get<IMediumConnectionStorage>();
        var manager = host.Get<IIndicatorDemonstrationManager>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
            {
                InstrumentKey = new HipcConfiguration { Properties = new PropertyBase[] { new StringProperty("HIPC.LED", "HIPC.LED.None") } },
            } };
            create.Commit();
        }

        // The medium connection has its own ID, "session", and reaches the fitting session only
        // through FittingSessionId.
        Assert.True(mediumStorage.TryGetOrCreateMediumConnectionForWrite("session", out var medium));
        using (medium)
        {
            medium.Session.MediumConnectionId = "session";
            medium.Session.FittingSessionId = SessionId;
            medium.Session.ConnectionState = new Sideable<InstrumentConnectionState> { Left = new InstrumentConnectionState { CommunicationPort = port, ConnectionStatus = InstrumentConnectionStatus.MainCommunicationConnection } };
            medium.Commit();
        }

        manager.StartDemo(SessionId, StrictSide.Left, indicatorId, CancellationToken.None);
        // Polls the single byte at offset 32 of memory [1, 2] until it equals the expected tone,
        // for example 3 for ProgramChangeBeep and 4 for MobileBeep.
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => host.Device.ReadRam([1, 2], 32, 1)[0] == tone);

        // The instrument's indicator-demonstration variable holds the tone while it plays.
        Assert.Equal(tone, host.Device.ReadRam([1, 2], 32, 1)[0]);
        // The broker must hold exactly two events for this indicator, started before completed; a
        // missing, extra or reordered event fails the test.
        Assert.Equal(new[] { (indicatorId, "started"), (indicatorId, "completed") }, broker.IndicatorDemos);
    }
}
