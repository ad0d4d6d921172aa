using System.Xml.Linq;
using HearingInstrument.StandIn;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// The device layer composed the way the programs compose it (MpConfig composition, 120 common + 087 extensions),
/// with what the host supplies: the medium (the wired hearing-instrument stand-in), the instrument model written into
/// a configuration database (MpConfig) by MpConfig's own package writer (the managers read it through the bridge
/// providers, 133; other compositions take those providers from <see cref="Services"/>), and the program's
/// remote-session services (see <see cref="AddRemoteSession"/>).
/// </summary>
internal sealed partial class Host
{
    public Host(Action<IServiceCollection> configure = null, Action<DeviceLayer.Engines.Tests.ModelFixture> model = null)
    {
        Device = new HearingInstrumentDevice().WithHiid(20264711);
        Medium = new HearingInstrumentMediumService(Device, "Left");
        Model = new DeviceLayer.Engines.Tests.ModelFixture
        {
            HiidInterface = InstrumentModel.HiidInterface,
            HiidMappings = InstrumentModel.HiidMappings,
            HiidMemoryMap = InstrumentModel.HiidMemoryMap,
            HiidReaders = [InstrumentModel.VersionReader, InstrumentModel.VersionVectorReader, InstrumentModel.DateReader],
            HiidWriters = [InstrumentModel.VersionWriter, InstrumentModel.VersionVectorWriter, InstrumentModel.DateWriter],
            RuntimeMemoryMap = new(InstrumentModel.RuntimeMemoryMap),
            RuntimeCommandMap = new(InstrumentModel.RuntimeCommandMap),
            RuntimeCommandMapVersion = InstrumentModel.RuntimeCommandMapVersion,
            DefaultProductionSettings = InstrumentModel.DefaultProductionSettings,
            ActionsInterface = InstrumentModel.ActionsInterface,
            ActionsBindings = InstrumentModel.ActionsBindings,
            ActionWorkflows = [.. InstrumentModel.ActionWorkflows.Values],
        };
        model?.Invoke(Model);
        Model.Host = services =>
        {
            // What the platform composition (122 on Windows) adds: medium detection and its manager.
            new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(services);
            services.AddSingleton<IMediumDetection>(new WiredMediumDetection());
            services.AddSingleton<IMediumService>(Medium);
            AddInstrumentFilter(services);
            // As the Android composition (068) does: the stored instrument settings in the host's data folder.
            var dataFolder = Directory.CreateTempSubdirectory("hal").FullName;
            services.AddTransient<Syrora.MpHal.ChipService.RemoteAssistance.IHIConfigurationStorage>(provider => new Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage(
                dataFolder, provider.GetRequiredService<Syrora.MpHal.LoggingInterface.ILogger<Syrora.MpHal.ChipService.RemoteAssistance.SQLiteHIConfigurationStorage>>()));
            AddRemoteSession(services);
            configure?.Invoke(services);
        };
        Services = Model.Compose();
    }

    /// <summary>
    /// The instrument model the configuration database holds.
    /// </summary>
    public DeviceLayer.Engines.Tests.ModelFixture Model { get; }

    public HearingInstrumentMediumService Medium { get; }

    public HearingInstrumentDevice Device { get; }

    /// <summary>
    /// Detects the instrument of the wired medium and connects it with the given option in session "session"; gives its port.
    /// </summary>
    public async Task<string> ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption option)
    {
        var connectionManager = Get<Syrora.MpHal.HIConnectionManager.IHIConnectionManager>();
        string port = null;
        connectionManager.InstrumentDetected += (_, e) => port = e.Instrument.Port;
        connectionManager.CreateSession("session", new Syrora.MpHal.HIConnectionManager.SessionInfo { ApplicationId = 1, ApplicationVersion = new Version(1, 0) });
        await connectionManager.AssignMediumAsync("session", "Name=Wired;SerialNo=7");
        await connectionManager.DetectAsync("session");
        await WaitUntilAsync(() => port != null);
        await connectionManager.ConnectAsync("session", port, "20264711", option);
        return port;
    }

    public IServiceProvider Services { get; }

    /// <summary>
    /// The managers raise their events to the client on a queue of their own: waits (up to 20 s) until the condition holds.
    /// </summary>
    public static async Task WaitUntilAsync(Func<bool> condition)
    {
        for (var waited = 0; !condition() && waited < 20000; waited += 10)
        {
            await Task.Delay(10);
        }
    }

    public T Get<T>() => Services.GetRequiredService<T>();

    /// <summary>
    /// What the program's composition adds for remote sessions (the negotiated remote protocol version, the cloud proxy);
    /// a program whose composition registers them itself (the fitting software's exports, 227) adds nothing here.
    /// </summary>
    static partial void AddRemoteSession(IServiceCollection services);

    /// <summary>
    /// The instruments the host program fits (the device layer's IInstrumentFilterProvider): a program composing the
    /// device layer registers its own (the fitting software's start 176, the app's HAL wrapper 026) through the caller's
    /// services; only the device layer's own tests add one here.
    /// </summary>
    static partial void AddInstrumentFilter(IServiceCollection services);
}
