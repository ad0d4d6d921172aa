/*
 * Checks the spoken-notification business logic through containers built by Composition, each test
 * with its own RecordingEventBroker. One test puts left and right packages that differ only in
 * language into a session's binaural temporary data, then expects the engine to flag both sides
 * and mark the session unsaved. Another resolves the keyed manager over two shipped documents and
 * reads the offset levels it offers. The last two drive a two-sided update to one success and one
 * connection error, and write a JSON package through the device-data update manager and read the
 * bytes back from the simulated device.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class SpokenNotificationTests
{
    [Fact]
    public void InstrumentsSpeakingDifferentLanguagesAreReportedAsABinauralConflict()
    {
        var provider = Composition.SpokenNotificationBusinessLogic(new RecordingEventBroker());
        var engine = provider.GetRequiredService<ISpokenNotificationEngine>();
        // Both sides share the speaker type, so the language is the only difference the engine can
        // find between them.
        var packages = new SpokenNotificationPackages
        {
            Left = new SpokenNotificationPackageInformation { Language = "en-GB", SpeakerType = "Female" },
            Right = new SpokenNotificationPackageInformation { Language = "de-DE", SpeakerType = "Female" },
        };
        // IsSaved starts true so the final assertion shows that discovery itself cleared it. The
        // assertions read the conflicts from the local packages object, so the test depends on the
        // engine writing into the instance it finds under the value name
        // SpokenNotificationPackages.
        var session = new SessionData
        {
            IsSaved = true,
            TemporaryData = new GenericSystemData { BinauralValues = new[] { new GenericDataValue { Name = "SpokenNotificationPackages", Data = packages } } },
        };

        engine.DiscoverSpokenNotificationConflicts(session);

        // Assert.Single fails on no conflict or on several; a null list makes it throw, which the
        // null-forgiving operator does not prevent.
        var conflict = Assert.Single(packages.SpokenNotificationConflicts!);
        Assert.Equal(SpokenNotificationConflictId.BinauralLanguageMismatch, conflict.Left);
        Assert.Equal(SpokenNotificationConflictId.BinauralLanguageMismatch, conflict.Right);
        Assert.False(session.IsSaved);
    }

    /// <summary>The spoken-notification levels the indicator views offer are the program's own (its shipped documents).</summary>
    [Fact]
    public void TheSpokenNotificationLevelsOfferedAreTheProgramsOwn()
    {
        var provider = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>
        {
            [("IndicatorDemonstrationManager", "SpokenNotificationLanguages")] = ResponseTests.Shipped("IndicatorDemonstrationManager", "SpokenNotificationLanguages"),
            [("IndicatorDemonstrationManager", "SpokenNotificationOffsetLevels")] = ResponseTests.Shipped("IndicatorDemonstrationManager", "SpokenNotificationOffsetLevels"),
        }).Services;
        // The cast needs the provider to be a DryIoc resolver; the key Implementation selects that
        // keyed registration of the manager.
        var manager = DryIoc.Resolver.Resolve<ISpokenNotificationManager>((DryIoc.IResolver)provider, "Implementation");

        // Medium is the level an instrument cleared of personal data is set back to.
        Assert.Equal(new[] { "Low", "Medium", "High" }, manager.GetSupportedOffsetLevels(StrictSide.Left));
    }

    /// <summary>
    /// A language package update of both instruments where one finishes and the other loses its connection ends, with the
    /// finished instrument's result.
    /// </summary>
    [Fact]
    public void ALanguageUpdateEndsWhenOneInstrumentFinishesAndTheOtherLosesItsConnection()
    {
        var broker = new RecordingEventBroker();
        var provider = Composition.SpokenNotificationBusinessLogic(broker);
        var update = provider.GetRequiredService<DeviceDataUpdateCallbacks.Factory>()(
            new DeviceDataUpdateCallbacksTargetInformation("fitting", "medium", "connection", new Sideable<string> { Left = "left", Right = "right" }),
            CommunicationMedium.Charger, true);

        // Both sides start before either ends, so when the left succeeds the right is still
        // running.
        update.UpdateStatusChanged("medium", "left", DeviceDataUpdateStatus.Start);
        update.UpdateStatusChanged("medium", "right", DeviceDataUpdateStatus.Start);
        update.UpdateStatusChanged("medium", "left", DeviceDataUpdateStatus.Success);
        // The right side ends through the error callback, not a status; the update is expected to
        // close with the left's Success.
        update.UpdateError("medium", "right", "ConnectionLost", "The instrument is gone");

        // Contains, not Equal, so other recorded outcomes do not fail the test.
        Assert.Contains("Success", broker.LanguageUpdates);
        update.Dispose();
    }

    /// <summary>A language package handed to the device-data update manager the engine writes with is installed in the connected instrument.</summary>
    [Fact]
    public async Task ALanguagePackageIsWrittenToTheConnectedInstrument()
    {
        var host = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>());
        // The port the simulated device is opened on becomes the left target; the right stays
        // null.
        var port = await host.ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive);
        var manager = DryIoc.Resolver.Resolve<IDeviceDataUpdateManager>((DryIoc.IResolver)host.Services, "HalAccessFacade");
        using var update = host.Get<DeviceDataUpdateCallbacks.Factory>()(
            new DeviceDataUpdateCallbacksTargetInformation("fitting", "session", "connection", new Sideable<string> { Left = port }), CommunicationMedium.Charger, true);
        // The manifest is the Base64 SHA-256 hash of the same bytes that go Base64-encoded into
        // packageData, so the two agree.
        byte[] data = [1, 2, 3];
        var json = System.Text.Json.JsonSerializer.Serialize(new { packageManifest = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(data)), packageData = Convert.ToBase64String(data) });

        // The session id and update callbacks match the target information built above.
        await manager.ApplyDeviceDataUpdatePackageAsync("session", port, Guid.NewGuid(), new Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate.DeviceDataUpdatePackage { UpdatePackageJson = json }, update);

        // Byte arrays are compared element by element, so the device must hold exactly 1, 2, 3.
        Assert.Equal(data, host.Device.InstalledDeviceDataPackage);
    }
}
