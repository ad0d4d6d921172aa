using ExpressLinkDriver.StandIn;
using HiProDriver.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HearingInstrumentCore.Composition;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.HiPro;
using Syrora.MpHal.MediumService.Windows.ExpressLink;

namespace DeviceLayer.Windows.Tests;

/// <summary>
/// The Windows media composed as the Windows program composes them (145 common + 146 Windows), with the
/// programmer drivers replaced by their stand-ins: a HI-PRO 2 box with its FTDI chip and message window,
/// an ExpressLink box, and no NoahLink Wireless attached (the Nibelung SDK stand-in finds none).
/// </summary>
public class WindowsMediaTests
{
    private static ServiceProvider Compose(ExpressLinkBox expressLink)
    {
        var services = new ServiceCollection();
        new Syrora.MpHal.Logging.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.MediumService.Common.Composition.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.MediumService.Windows.Composition.ContainerConfiguration().Configure(services);
        // These keyed registrations come after the Windows configuration, so they take the place
        // of any earlier "Hipro" registrations of the same service.
        services.AddOrReplaceSingleton<ISafeNativeMethods>(_ => new HiProBox(), "Hipro");
        services.AddOrReplaceSingleton<ISafeFtd2xxNativeMethods>(_ => new Ftd2xxDriver(), "Hipro");
        services.AddOrReplaceSingleton<IMessageHandleProvider>(_ => new MessageWindow(), "Hipro");
        services.AddSingleton<IExpressLinkDriver>(expressLink);
        return services.BuildServiceProvider();
    }

    private sealed class Detection : IMediumDetectionCallbackHandler
    {
        public List<(string Name, string Type, string ConnectionString, IDictionary<string, string> Properties)> Media { get; } = new();
        public List<MediumDetectStatus> States { get; } = new();
        public List<string> Errors { get; } = new();
        /// <summary>
        /// RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
        /// callback thread that calls TrySetResult.
        /// </summary>
        public TaskCompletionSource Done { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void MediumDetected(string name, string mediumType, bool supportsWirelessProgramming, bool supportsWiredProgramming, string connectionString, IDictionary<string, string> mediumProperties)
        {
            // Additions to Media are made under a lock on the list itself.
            lock (Media)
            {
                Media.Add((name, mediumType, connectionString, mediumProperties));
            }
        }

        public void DetectStatusChanged(MediumDetectStatus status)
        {
            States.Add(status);
            if (status == MediumDetectStatus.Finished || status == MediumDetectStatus.Cancelled)
            {
                // TrySetResult is used so that a later error or a second terminal status does not
                // throw on a source that is already completed.
                Done.TrySetResult();
            }
        }

        public void DetectError(string errorId, string message)
        {
            Errors.Add(message);
            Done.TrySetResult();
        }
    }

    [Fact]
    public async Task Thorough_detection_finds_the_HiPro_and_ExpressLink_programmers_and_no_NoahLink_Wireless()
    {
        using var services = Compose(new ExpressLinkBox(new Version(4, 8, 1), 0x00A1C3F5));
        var detection = services.GetRequiredService<IMediumDetection>();
        var callback = new Detection();

        // The three names select the medium types to search. NoahLinkWireless finds no device, yet
        // it adds neither an error nor a medium entry.
        await detection.DetectMediumsAsync(callback, ScanMethod.Thorough, new CancellationTokenSource(), "Hipro", "ExpressLink", "NoahLinkWireless");
        await callback.Done.Task.WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Empty(callback.Errors);
        // Exactly Started and then Finished are reported, with no state in between.
        Assert.Equal([MediumDetectStatus.Started, MediumDetectStatus.Finished], callback.States);
        // Ordering by Type makes the check independent of which medium reports first:
        // "ExpressLink" sorts before "Hipro".
        var found = callback.Media.OrderBy(m => m.Type).Select(m => (m.Name, m.Type, m.ConnectionString)).ToArray();
        Assert.Equal(
            [("ExpressLink", "ExpressLink", "name=ExpressLink;serialNo=00A1C3F5;"), ("HI-PRO VER 02", "Hipro", "name=HI-PRO VER 02;serialNo=HP200417;")],
            found);
        var hipro = callback.Media.Single(m => m.Type == "Hipro").Properties;
        Assert.Equal(("3.01", "Hipro2", "True"), (hipro["FirmwareVersion"], hipro["HiproId"], hipro["USB"]));
        Assert.Equal("4.8.1", callback.Media.Single(m => m.Type == "ExpressLink").Properties["FirmwareVersion"]);
    }

    /// <summary>
    /// The cases cover each side of the rule. 4.7.6 is just below the lower bound, 4.7.7 is the
    /// lowest version accepted, 5.1.0 falls in the refused 5 range, and 6.0.0 passes.
    /// </summary>
    [Theory]
    [InlineData(4, 7, 6, false)]
    [InlineData(4, 7, 7, true)]
    [InlineData(5, 1, 0, false)]
    [InlineData(6, 0, 0, true)]
    public void ExpressLink_firmware_below_4_7_7_or_in_the_5_range_is_refused(int major, int minor, int build, bool accepted)
    {
        using var services = Compose(new ExpressLinkBox(new Version(major, minor, build)));
        // The controller factory is reached through the Value of Lazier. The connection string
        // only needs a Name to get an ExpressLink controller.
        var factory = services.GetRequiredService<Lazier<IReleasableMediumControllerFactory>>().Value;
        var controller = (IExtendedMediumController)factory.Create(new MediumConnection("Name=ExpressLink"));

        // A version counts as accepted exactly when CheckMediumVersion throws nothing.
        var refused = Record.Exception(() => controller.CheckMediumVersion());

        Assert.Equal(accepted, refused == null);
    }

    [Fact]
    public async Task The_BLE_fitting_service_refuses_authenticated_operations_without_a_key()
    {
        // The NoahLink Wireless device (145) with no dongle or peripheral behind it: any GATT traffic would fail on it.
        var device = new Syrora.MpHal.MediumService.Common.NoahLinkWireless.BluetoothLeDevice(null, null, null, null, null);
        using var fittingService = new Syrora.MpHal.MediumService.Common.Bluetooth.FittingService(null, device, new Syrora.MpHal.MediumService.Common.NoahLinkWireless.CryptoProvider(), 5000);

        // No authentication runs before the send, so the fitting service holds no key when
        // SendReceiveAsync is called.
        var refused = await Assert.ThrowsAsync<MediumException>(() => fittingService.SendReceiveAsync(new byte[] { 0x01 }, 4));

        // The refusal surfaces as a MediumException with MediumConnectionKeyError, and
        // Authenticated stays false afterwards.
        Assert.Equal(ErrorId.MediumConnectionKeyError, refused.CommunicationErrorId);
        Assert.False(fittingService.Authenticated);
    }
}
