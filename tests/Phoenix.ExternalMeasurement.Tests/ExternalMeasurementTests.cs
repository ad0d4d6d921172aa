using System.Collections.Concurrent;
using System.Net;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;
using Phoenix.BusinessLogic.Tests;
using Level = Galmeria.Phoenix.BusinessLogic.Level;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// Real-ear measurement through the external-measurement manager (214) and the measurement-device manager (290) as the
/// program's start registers them (the common composition 284, the business logic 565, the hardware abstraction 292),
/// against the simulated measurement equipment on the address of the GALLAVIA_EQUIPMENT_ADDRESS setting (127.0.0.1 when
/// unset). The device's callbacks reach 214's own device callback; the test listens to the business logic's events.
/// </summary>
public class ExternalMeasurementTests
{
    private const string SessionId = "fitting-rem";

    /// <summary>A call of the manager as the program's service layer makes it: queued in the fitting session's context.</summary>
    private static void Run(IActionQueue queue, Action call)
    {
        Exception failure = null;
        queue.QueueAction(SessionId, () =>
        {
            try { call(); }
            catch (Exception exception) { failure = exception; }
        });
        queue.WaitForPendingActionsAsync(SessionId).Wait();
        if (failure != null)
        {
            throw new InvalidOperationException("queued call failed", failure);
        }
    }

    /// <summary>Listens to the business logic's events (the application's event broker listens the same way).</summary>
    private sealed class RecordingEventBroker : AbstractEventBroker
    {
        public ConcurrentQueue<string> Events { get; } = new();

        public override void DeviceConnected(string fittingSessionId) => Events.Enqueue("Connected");

        public override void DeviceErrorOccurred(string fittingSessionId, string errorData) => Events.Enqueue("Error " + errorData);

        public override void MeasurementStateChanged(string fittingSessionId, string measurementState, StrictSide[] sides = null) => Events.Enqueue(measurementState);

        public override void MeasurementResponseChanged(string fittingSessionId, string[] measurementResponses) => Events.Enqueue("Responses " + measurementResponses.Length);
    }

    [Fact]
    public void Real_ear_measurement_on_the_simulated_equipment_reports_its_results()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var broker = new RecordingEventBroker();
        var (manager, queue) = Compose(broker);

        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Contains("Connected"), TimeSpan.FromSeconds(30)), string.Join(",", broker.Events));
        Run(queue, () => manager.SetDeviceSetup(SessionId, new VerifitConfiguration
        {
            MeasurementMethod = MeasurementMethod.HIFit,
            Rationale = new Rationale { Key = "NalNl2" },
            Stimulus = new Stimulus { Key = "SpeechWbCarrot" },
            RECDSource = RECDSource.VerifitPredicted,
        }));
        Run(queue, () => manager.StartMeasurement(SessionId, new MeasurementConfiguration { Sides = [StrictSide.Left], InputLevels = [new Level { Key = "Avg65" }], MeasurementType = MeasurementType.Manual }));

        Assert.True(SpinWait.SpinUntil(() => broker.Events.Any(e => e.Contains("Finished")), TimeSpan.FromSeconds(90)), string.Join("\n", broker.Events));
        // The measured curves reached the session and were announced; the device reported no error.
        Assert.False(broker.Events.Any(e => e.StartsWith("Error")), string.Join("\n", broker.Events));
        Assert.Contains(broker.Events, e => e.StartsWith("Responses ") && e != "Responses 0");
        Run(queue, () => manager.Disconnect(SessionId));
    }

    [Fact]
    public void Connecting_where_no_equipment_answers_leaves_the_device_unconnected()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        var broker = new RecordingEventBroker();
        var (manager, queue) = Compose(broker);

        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        // The device's connection attempt (in the device session's context), then its report (in the fitting session's).
        queue.WaitForPendingActionsAsync("Clfs." + SessionId).Wait();
        queue.WaitForPendingActionsAsync(SessionId).Wait();

        Assert.Equal(DeviceModel.NotSet, manager.GetDeviceInfo(SessionId).Model);
        Assert.DoesNotContain("Connected", broker.Events);
    }

    /// <summary>
    /// The start's registrations (as the program's container builder runs them) of the common services, the configuration, the
    /// business logic, the hardware abstraction and the device layer, the business logic reporting to the listener; a fitting
    /// session of a client with a fitted left instrument.
    /// </summary>
    private static (IClfsManager Manager, IActionQueue Queue) Compose(IFittingEngineEventBroker broker)
    {
        var container = new Container().WithDependencyInjectionAdapter();
        var services = new ServiceCollection();
        new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(services);
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        Syrora.MpConfig.Composition.ContainerConfiguration.Configure(services);
        new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(container);
        new Galmeria.Phoenix.HardwareAbstraction.Composition.ContainerConfiguration().Configure(container);
        // The device layer's Windows composition runs its Windows parts (122: the medium detection manager over the host's
        // programming media, here the wired medium of the hearing-instrument stand-in), then the shared one.
        new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(services);
        services.AddSingleton<Syrora.MpHal.MediumService.IMediumDetection>(new HearingInstrument.StandIn.WiredMediumDetection());
        services.AddSingleton<Syrora.MpHal.MediumService.IMediumService>(
            new HearingInstrument.StandIn.HearingInstrumentMediumService(new HearingInstrument.StandIn.HearingInstrumentDevice(), "Left"));
        new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(services);
        Syrora.MpHal.Composition.Common.Extensions.EmulationComposition.Composition.Configure(services);
        new Syrora.MpHal.Composition.Extensions.ContainerConfiguration().Configure(services);
        // The installed product models (a configuration database written by MpConfig's own package writer): the instrument
        // model's acoustic constants (ASTHI), the AutoFit engine's configuration and the instrument's acoustics.
        services.AddProductModels(new Dictionary<string, object>
        {
            ["ASTHI.GainMPOInterfaceCenterFrequencies"] = new double[] { 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 },
        }, new Dictionary<string, string[]>(), new Dictionary<(string, string), System.Xml.Linq.XElement>
        {
            // The AutoFit engine's REM features printed with a measurement: the instrument's noise reduction.
            [("AutoFitEngine", "RemTrimmers")] = System.Xml.Linq.XElement.Parse("<ArrayOfRemTrimmer><RemTrimmer><TrimmerName>NoiseReduction</TrimmerName><TrimmerUnit>NoiseReduction</TrimmerUnit><SystemPartScope>HearingInstrument</SystemPartScope></RemTrimmer></ArrayOfRemTrimmer>"),
        }, hipcProperties: new Dictionary<string, Dictionary<string, string>>
        {
            // The instrument's acoustics: an open dome on a 3 mm vent.
            ["HIPC.Earpiece.OpenDome"] = new() { ["Type"] = "HIPC.Earpiece.Type.Dome" },
            ["HIPC.Vent.Vent3mm"] = new() { ["EquivalentDiameter"] = "3" },
        });
        container.Populate(services);
        container.RegisterInstance(broker, IfAlreadyRegistered.Replace);

        Assert.True(container.Resolve<ISessionStorage>().TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            // The fitted instrument on the left: the tests' instrument model, its normal program prescribed NAL-NL2.
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData>
            {
                Left = new InstrumentSelectionData
                {
                    InstrumentKey = new HipcConfiguration
                    {
                        Properties =
                        [
                            new StringProperty("HIPC.Style", "HIPC.Style.MiniRite"), new StringProperty("HIPC.Earpiece", "HIPC.Earpiece.OpenDome"), new StringProperty("HIPC.Vent", "HIPC.Vent.Vent3mm"),
                            new StringProperty("HIPC.InternalInstrumentModel", ProductModels.InternalInstrumentModel), new VersionProperty { Name = "ReleasePackageVersion", Value = ProductModels.ReleasePackageVersion },
                        ],
                    },
                    InstrumentGeneration = "1.0",
                    Programs = new ProgramConfiguration { ProgramSetups = [new ProgramSetup { ProgramId = ProgramId.Normal, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" }] },
                },
            };
            create.Session.HISystemConfiguration = new SystemProdRegs
            {
                BinauralUnits = [],
                HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs { GeneralUnits = [], ProgramUnits = [new ProgramProdRegs { ProgramId = ProgramId.Normal, ProgramUnits = [] }] } },
            };
            create.Session.HcpPreferences = new HcpPreferenceData { RemSoftInputLevel = 55 };
            create.Session.ClientData = new ClientData
            {
                ClinicalPatient = new ClinicalPatient
                {
                    AgeInMonths = 600, Gender = GenderId.Female, LanguageCategory = LanguageCategoryId.NonTonal, Audiometry = new Audiometry(),
                    // The client's RECD: predicted, for a foam plug.
                    RealEarData = new Sideable<RealEarData>
                    {
                        Left = new RealEarData { DataOriginRECD = RealEarDataOrigin.Predicted, RECDMeasurementSetup = RECDMeasurementSetup.ITEFoamPlug },
                        Right = new RealEarData { DataOriginRECD = RealEarDataOrigin.Predicted, RECDMeasurementSetup = RECDMeasurementSetup.ITEFoamPlug },
                    },
                    MeasuredAudiograms = new Sideable<AudiogramSet>
                    {
                        Left = new AudiogramSet { ACAudiogram = new Audiogram { Frequencies = [250, 500, 1000, 2000, 4000], Values = [20, 30, 40, 50, 60] } },
                        Right = new AudiogramSet { ACAudiogram = new Audiogram { Frequencies = [250, 500, 1000, 2000, 4000], Values = [20, 30, 40, 50, 60] } },
                    },
                },
            };
            create.Commit();
        }

        return (container.Resolve<IClfsManager>(), container.Resolve<IActionQueue>());
    }
}
