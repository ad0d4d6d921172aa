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
using DeviceLayer.Managers.Tests;
using Phoenix.BusinessLogic.Tests;
using Level = Galmeria.Phoenix.BusinessLogic.Level;
using LevelId = Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.LevelId;
using StimulusId = Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.StimulusId;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// Real-ear measurement through the external-measurement manager (214) and the measurement-device manager (290) as the
/// program's start registers them (the common composition 284, the business logic 565, the hardware abstraction 292),
/// against the simulated measurement equipment on the address of the GALLAVIA_EQUIPMENT_ADDRESS setting (127.0.0.1 when
/// unset). The device's callbacks reach 214's own device callback; the test listens to the business logic's events.
/// </summary>
public partial class ExternalMeasurementTests
{
    internal const string SessionId = "fitting-rem";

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

        public override void AutoFitGainAdjustmentWarningOccurred(string fittingSessionId, string gainAdjustmentWarnings) => Events.Enqueue("Warning");
    }

    [Fact]
    public void Real_ear_measurement_on_the_simulated_equipment_reports_its_results()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var broker = new RecordingEventBroker();
        var (manager, queue, _) = Compose(broker);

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
        // The Verifit screen's device information: the equipment's model and the ventings it supports for the instrument's
        // acoustics (an open dome on a 3 mm vent: the basic ones).
        var device = manager.GetDeviceInfo(SessionId);
        Assert.Equal(DeviceModel.Verifit2, device.Model);
        Assert.Equal(SupportedVentings.Base, device.SupportedVentings);
        Run(queue, () => manager.StartMeasurement(SessionId, new MeasurementConfiguration { Sides = [StrictSide.Left], InputLevels = [new Level { Key = "Avg65" }], MeasurementType = MeasurementType.Manual }));

        Assert.True(SpinWait.SpinUntil(() => broker.Events.Any(e => e.Contains("Finished")), TimeSpan.FromSeconds(90)), string.Join("\n", broker.Events));
        // The measured curves reached the session and were announced; the device reported no error.
        Assert.False(broker.Events.Any(e => e.StartsWith("Error")), string.Join("\n", broker.Events));
        Assert.Contains(broker.Events, e => e.StartsWith("Responses ") && e != "Responses 0");
        // The result is kept under the level's key, which the Verifit screens and reports read it by.
        Assert.Contains(manager.GetMeasurementResult(SessionId), r => r.Side == StrictSide.Left && r.InputLevelKey == "Avg65");
        Run(queue, () => manager.Disconnect(SessionId));
    }

    /// <summary>
    /// An automatic measurement (AutoFit) with the fitter's own choice among what the equipment offers (the ISTS speech stimulus,
    /// NAL-NL1, soft 55 and average 65 dB): the fitted instrument is represcribed, measured, its gain brought to the target at
    /// 65 dB (the fitter goes on past an adjustment warning, as the AutoFit screen asks) and measured again. A discard brings the
    /// gain from before the measurement back, an apply the adjusted gain.
    /// </summary>
    [Fact]
    public void An_automatic_measurement_brings_the_gain_to_the_target_and_the_fitter_discards_or_applies_it()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        using var equipment = new Gallavia.EquipmentServer.EquipmentServer(IPAddress.Parse(address), 8040, 80, "vf2", "3.3.21962");
        equipment.Start();
        var broker = new RecordingEventBroker();
        var (manager, queue, sessions) = Compose(broker);
        double[][] Gain() => sessions.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.ProgramUnits.First()
            .ProgramUnits.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Contains("Connected"), TimeSpan.FromSeconds(30)), string.Join(",", broker.Events));

        var ists = manager.GetMeasurementStimuli(SessionId).SelectMany(m => m.Stimulus).First(s => Enum.Parse<StimulusId>(s.Key) == StimulusId.SpeechIsts);
        Run(queue, () => manager.SetDeviceSetup(SessionId, new VerifitConfiguration
        {
            MeasurementMethod = MeasurementMethod.HIFit, Rationale = new Rationale { Key = "NalNl1" }, Stimulus = ists, RECDSource = RECDSource.VerifitPredicted,
        }));
        Assert.Contains(manager.GetLevels(SessionId, MeasurementMethod.HIFit, ists, MeasurementType.Automatic), l => Enum.Parse<LevelId>(l.Key) == LevelId.Soft55);
        var before = Gain();
        Run(queue, () => manager.StartMeasurement(SessionId, new MeasurementConfiguration
        {
            Sides = [StrictSide.Left], InputLevels = [new Level { Key = "Soft55" }, new Level { Key = "Avg65" }], MeasurementType = MeasurementType.Automatic,
        }));
        Assert.True(SpinWait.SpinUntil(() => broker.Events.Any(e => e.Contains("Finished") || e == "Warning"), TimeSpan.FromSeconds(120)), string.Join("\n", broker.Events));
        if (broker.Events.Contains("Warning"))
        {
            Run(queue, () => manager.ResumeAutomaticAdjustment(SessionId));
        }

        Assert.True(SpinWait.SpinUntil(() => broker.Events.Any(e => e.Contains("CompletelyFinished")), TimeSpan.FromSeconds(120)), string.Join("\n", broker.Events));
        Assert.DoesNotContain(broker.Events, e => e.StartsWith("Error"));
        var adjusted = Gain();
        Assert.NotEqual(before, adjusted);
        Run(queue, () => manager.DiscardGain(SessionId, [StrictSide.Left]));
        Assert.Equal(before, Gain());
        Run(queue, () => manager.ApplyGain(SessionId, [StrictSide.Left]));
        Assert.Equal(adjusted, Gain());
        Run(queue, () => manager.Disconnect(SessionId));
    }

    [Fact]
    public void Connecting_where_no_equipment_answers_leaves_the_device_unconnected()
    {
        var address = Environment.GetEnvironmentVariable("GALLAVIA_EQUIPMENT_ADDRESS") ?? "127.0.0.1";
        var broker = new RecordingEventBroker();
        var (manager, queue, _) = Compose(broker);

        Run(queue, () => manager.OpenSession(SessionId));
        Run(queue, () => manager.Connect(SessionId, new VerifitDeviceConfiguration { Address = address, MaxSPL = 0 }));
        // The device's connection attempt (in the device session's context), then its report (in the fitting session's).
        queue.WaitForPendingActionsAsync("Clfs." + SessionId).Wait();
        queue.WaitForPendingActionsAsync(SessionId).Wait();

        Assert.Equal(DeviceModel.NotSet, manager.GetDeviceInfo(SessionId).Model);
        Assert.DoesNotContain("Connected", broker.Events);
    }

    /// <summary>
    /// A continued measurement of both sides at the preferred average level that brought an output for the left side only (a
    /// partial run): the right side's initial curve, not measured again, is kept.
    /// </summary>
    [Fact]
    public void A_continued_measurement_of_one_side_keeps_the_other_sides_initial_curve()
    {
        var engineType = typeof(MeasurementContext).Assembly.GetType("Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.GraphEngine", true)!;
        var engine = Activator.CreateInstance(engineType, new object[] { null });
        var curve = new Spectrum { Frequencies = [1000.0], Values = [60.0] };
        VerifitMeasurementResult Measured(StrictSide side) => new()
        {
            Side = side, InputLevelKey = "Avg65", Measurements = [new VerifitSpectrum { SpectrumType = VerifitSpectrumType.InitialMeasurement, Spectrum = curve }],
        };
        var context = new MeasurementContext
        {
            Sides = [StrictSide.Left, StrictSide.Right], Type = MeasurementType.Continue, PreferredLevels = [LevelId.Avg65],
            PreviousResults = [Measured(StrictSide.Left), Measured(StrictSide.Right)],
        };
        var outputs = new[] { new Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.MeasurementOutput { Side = StrictSide.Left, InputLevel = LevelId.Avg65, Ltass = curve } };

        var data = (MeasurementData)engineType.GetMethod("ConstructMeasurementData", [outputs.GetType(), typeof(MeasurementContext)])!.Invoke(engine, [outputs, context]);

        Assert.Contains(data.MeasurementResults, r => r.Side == StrictSide.Right && r.Measurements.Any(m => m.SpectrumType == VerifitSpectrumType.InitialMeasurement));
    }

    /// <summary>
    /// The start's registrations (as the program's container builder runs them) of the common services, the configuration, the
    /// business logic, the hardware abstraction and the device layer, the business logic reporting to the listener; a fitting
    /// session of a client with a fitted left instrument.
    /// </summary>
    private static (IClfsManager Manager, IActionQueue Queue, ISessionStorage Sessions) Compose(IFittingEngineEventBroker broker, Action<IContainer> resolve = null)
    {
        var container = ComposeContainer(broker);
        resolve?.Invoke(container);
        return (container.Resolve<IClfsManager>(), container.Resolve<IActionQueue>(), container.Resolve<ISessionStorage>());
    }

    /// <summary>A component configuration document the program ships in its ConfigurationData folder.</summary>
    private static System.Xml.Linq.XElement Shipped(string component, string document) =>
        System.Xml.Linq.XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData", $"PlatformConfiguration.ComponentConfiguration.{component}.{document}.xml"));

    /// <summary>
    /// As <see cref="Compose"/>; an air-conduction instrument carries what the device simulation reads (the fine-tuning tests'
    /// simulation model), the fitted instrument otherwise is bone-anchored.
    /// </summary>
    internal static IContainer ComposeContainer(IFittingEngineEventBroker broker, bool airConduction = false)
    {
        // The installed product models (a configuration database written by MpConfig's own package writer): the instrument
        // model's constants (its bands, feedback limit, soft gain limits, anti-feedback thresholds), its programs and the
        // units its fitting writes, the brand's system variability (no pediatric settings), the AutoFit engine's
        // configuration and the instrument's acoustics.
        var bands = new double[] { 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };
        // The units the instrument model's program template holds.
        var programUnits = System.Xml.Linq.XElement.Parse(
            "<ProdRegs><Units>" +
            "<Unit Name='FeedbackLimit' ProdRegsScope='Program'><Properties><Property Name='GainLimitFor0dBLoopgain' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='120'/>" +
            "<Property Name='LimitHasBeenMeasured' Type='Boolean'/></Properties></Unit>" +
            "<Unit Name='AntiFeedback' ProdRegsScope='Program'><Properties><Property Name='On' Type='String'><Restrictions><Restriction Value='false'/><Restriction Value='true'/></Restrictions></Property>" +
            "<Property Name='Mode' Type='String'><Restrictions><Restriction Value='Default'/><Restriction Value='GainLimitOff'/></Restrictions></Property>" +
            "<Property Name='FeedbackLimit' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='120'/></Properties></Unit>" +
            "<Unit Name='Gain' ProdRegsScope='Program'><Properties><Property Name='KP' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/>" +
            "<Property Name='KpMedium' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/><Property Name='KpLoud' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/>" +
            "<Property Name='KpVeryLoud' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/><Property Name='Map' Type='MatrixDouble' Dimensions='[4,16]' MinValue='-20' MaxValue='80'/>" +
            "<Property Name='PrescribedSoftGain' Type='VectorDouble' Dimensions='[16]' MinValue='-20' MaxValue='80'/><Property Name='Mpo' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/></Properties></Unit>" +
            "</Units><ProgramTemplateGroups><ProgramTemplateGroup><ProgramTemplate Name='PTM.Template.General'/><Units><Unit Link='FeedbackLimit'/><Unit Link='AntiFeedback'/><Unit Link='Gain'/></Units>" +
            "</ProgramTemplateGroup></ProgramTemplateGroups></ProdRegs>");
        var flat = new double[AudiologicalConstants.StandardSpecificationFrequencies.Length];
        var constants = new Dictionary<string, object>
        {
            ["ASTHI.GainMPOInterfaceCenterFrequencies"] = bands,
            ["ASTHI.IGMaxInterfaceCenterFrequencies"] = bands,
            ["ASTHI.OneThirdOctaveCenterFreq"] = bands,
            ["CACP.PredictedFeedbackLimit2"] = Enumerable.Repeat(45.0, bands.Length).ToArray(),
            ["FSPlatform.MinStIGSoft"] = 0.0,
            ["FSPlatform.LFDelta"] = 0.0,
            ["CCP.AudiogramThresholdAFB"] = new[] { new double[] { 250, 500, 1000, 2000, 4000, 8000 }, new double[] { 40, 40, 40, 40, 40, 40 } },
            // The gain trimmer the automatic adjustment moves: its crossover frequencies and kneepoint levels.
            ["ASTHI.GainMPOInterfaceCrossoverFrequencies"] = new double[] { 200, 280, 355, 450, 560, 710, 900, 1120, 1400, 1800, 2240, 2800, 3550, 4500, 5600, 7100, 9000 },
            ["CCP.PR_KPLevels"] = new[] { 40.0, 55.0, 70.0, 85.0 }.Select(level => Enumerable.Repeat(level, bands.Length).ToArray()).ToArray(),
            // The instrument's normal speech spectrum (the response engine's speech stimulus).
            ["ASTHI.K_Speech_Normal"] = new[] { bands, Enumerable.Repeat(50.0, bands.Length).ToArray() },
            // The instrument's ISTS speech spectrum (AutoFit's simulated gain).
            ["ASTHI.ISTS"] = new[] { AudiologicalConstants.StandardSpecificationFrequencies, AudiologicalConstants.StandardSpecificationFrequencies.Select(_ => 50.0).ToArray() },
            // The acoustics of an air-conduction instrument: no hook or pressure division correction, a 10 mm vent, the open dome's
            // flat responses.
            ["HWIP.HookCorrection"] = flat,
            ["ASTHI.PDC"] = new[] { AudiologicalConstants.StandardSpecificationFrequencies, flat },
            ["ASTHI.VentLength"] = 10.0,
            ["ASTHI.OpenDomeResponseInternal"] = flat,
            ["ASTHI.OpenDomeResponseExternal"] = flat,
        };
        var variants = new Dictionary<string, string[]>
        {
            ["FVM.FittingBands"] = ["FVM.FittingBands.Bands16"],
            ["FVM.UserProgramTemplates"] = ["PTM.Template.General"],
            ["PTM.ProgramSlot"] = ["PTM.ProgramSlot.Slot1"],
            ["PTM.MicPathInputGain"] = ["PTM.MicPathInputGain.Off"],
            ["PTM.TelecoilShoeInputGain"] = ["PTM.TelecoilShoeInputGain.Default"],
            ["FVM.TinnitusTreatment"] = ["FVM.TinnitusTreatment.NotAvailable"],
            ["FVM.FrequencyLowering"] = ["FVM.FrequencyLowering.NotAvailable"],
            ["FSVM.PediatricSettings"] = ["FSVM.PediatricSettings.NotAvailable"],
        };
        var components = new Dictionary<(string, string), System.Xml.Linq.XElement>
        {
            // The AutoFit engine's REM features printed with a measurement, REM mode's trimmers and AutoFit's correction limit, as
            // the program ships them (198's and 214's ConfigurationData).
            [("AutoFitEngine", "RemTrimmers")] = Shipped("AutoFitEngine", "RemTrimmers"),
            [("RealEarMeasurementManager", "ConstantTrimmers")] = Shipped("RealEarMeasurementManager", "ConstantTrimmers"),
            [("RealEarMeasurementManager", "ConfigurableTrimmers")] = Shipped("RealEarMeasurementManager", "ConfigurableTrimmers"),
            [("ExternalMeasurementManager", "Configuration")] = Shipped("ExternalMeasurementManager", "Configuration"),
            // The response engine's configuration as the program ships it in its folder (103's ConfigurationData).
            [("ResponseEngine", "Configuration")] = System.Xml.Linq.XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
                "PlatformConfiguration.ComponentConfiguration.ResponseEngine.Configuration.xml")),
            // The acoustical model the program ships, which the response engine converts targets between environments with.
            [("AcousticalTransformation", "AcousticalModel")] = System.Xml.Linq.XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
                "PlatformConfiguration.ComponentConfiguration.AcousticalTransformation.AcousticalModel.xml")),
        };
        var hipc = new Dictionary<string, Dictionary<string, string>>
        {
            // The instrument's acoustics: an open dome on a 3 mm vent, fitting level 85.
            ["HIPC.Earpiece.OpenDome"] = new() { ["Type"] = "HIPC.Earpiece.Type.Dome" },
            ["HIPC.Vent.Vent3mm"] = new() { ["EquivalentDiameter"] = "3" },
            ["HIPC.Vent.A"] = new() { ["EquivalentDiameter"] = "3" },
            ["HIPC.FittingLevel.Level85"] = new() { ["Level"] = "85" },
        };
        // An air-conduction instrument: what the device simulation reads (the fine-tuning tests' simulation model), its map's
        // general units with the program template's units above.
        void Simulated(DeviceLayer.Engines.Tests.ModelFixture model)
        {
            Phoenix.FineTuning.Tests.InstrumentSimulationModel.Describe(model);
            // The simulation model's map (its general units), its program template holding the program units above.
            var map = model.ProdRegsMap = new System.Xml.Linq.XElement(model.ProdRegsMap);
            map.Element("RestrictedVariableTypes").Add(new System.Xml.Linq.XElement("VariableType", new System.Xml.Linq.XAttribute("Type", "MatrixDouble")));
            var program = programUnits.Element("Units").Elements().Where(unit => map.Element("Units").Elements().All(general => (string)general.Attribute("Name") != (string)unit.Attribute("Name"))).ToList();
            map.Element("Units").Add(program);
            map.Element("ProgramTemplateGroups").Element("ProgramTemplateGroup").Element("Units").Add(program.Select(unit => new System.Xml.Linq.XElement("Unit", new System.Xml.Linq.XAttribute("Link", (string)unit.Attribute("Name")))));
            // The programs the program prescribes besides (phone, shadow and TV, in their slots) hold none of them.
            map.Element("ProgramTemplateGroups").Add(System.Xml.Linq.XElement.Parse(
                "<ProgramTemplateGroup Name='Other'><ProgramTemplates><ProgramTemplate Name='PTM.Template.AutoPhone'/><ProgramTemplate Name='PTM.Template.ShadowInherit'/>" +
                "<ProgramTemplate Name='PTM.Template.TV'/></ProgramTemplates><Units/></ProgramTemplateGroup>"));
            System.Xml.Linq.XElement Restrictions(string property) => map.Element("ProdRegsProgramProperties").Elements().Single(p => (string)p.Attribute("Name") == property).Element("Restrictions");
            Restrictions("ProgramSlot").Add(new[] { "Autophone", "AutophoneShadow", "TVBox1" }.Select(slot => new System.Xml.Linq.XElement("Restriction", new System.Xml.Linq.XAttribute("Value", slot))));
            Restrictions("ProgramTemplate").Add(new[] { "AutoPhone", "ShadowInherit", "TV" }.Select(template => new System.Xml.Linq.XElement("Restriction", new System.Xml.Linq.XAttribute("Value", "PTM.Template." + template))));
            // The instrument's platform configuration key holds its fitting level (not set: the removable speaker selects it),
            // stored beside its removable speaker.
            var hiid = new System.Xml.Linq.XElement(model.HiidInterface.Document);
            hiid.Descendants("HIIDEntry").Single(entry => (string)entry.Attribute("Name") == "EIMHardwarePlatformConfigurationKey").Element("Properties").Add(System.Xml.Linq.XElement.Parse(
                "<Property Name='FittingLevel' Type='String' KeyRef='K5'><Restrictions><Restriction Value='Undefined' /></Restrictions></Property>"));
            model.HiidInterface = new() { Version = model.HiidInterface.Version, Document = hiid };
            model.HiidMemoryMap = new System.Xml.Linq.XElement(model.HiidMemoryMap);
            var speaker = model.HiidMemoryMap.Descendants("variable").Single(variable => (string)variable.Attribute("name") == "removable_speaker");
            var level = new System.Xml.Linq.XElement(speaker);
            level.SetAttributeValue("name", "fitting_level");
            level.SetAttributeValue("address", "12");
            speaker.AddAfterSelf(level);
            model.HiidMappings = new System.Xml.Linq.XElement(model.HiidMappings);
            model.HiidMappings.Descendants("Variables").First().Add(System.Xml.Linq.XElement.Parse(
                "<Variable Register='hiid.FittingIdentity.fitting_level' LinkValue='FittingLevel'><Enumerations><Enumeration ID='Undefined' Value='0' /></Enumerations></Variable>"));
            // As the device-data tests write device data to the instrument: the fitted side and fitting id by their runtime names, the
            // runtime memory map holding the HIID's fitting identity and wireless names (NVRAM files 13 and 6).
            foreach (var (link, register) in new[] { ("FittedSide", "FittedSide"), ("FittingID", "FittingID") })
            {
                model.HiidMappings.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == link).SetAttributeValue("Register", "hiid_pack.application_staging_xble." + register);
            }

            model.RuntimeMemoryMap.Element("pools").Element("pool").Element("locInfos").Add(
                System.Xml.Linq.XElement.Parse("<locInfo name='identity'><locator kind='nvram_fs' index='13' /></locInfo>"),
                System.Xml.Linq.XElement.Parse("<locInfo name='wireless'><locator kind='nvram_fs' index='6' /></locInfo>"));
            var views = model.HiidMemoryMap.Element("views").Elements("view").ToList();
            model.RuntimeMemoryMap.Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "hiid").Element("views").Add(
                new System.Xml.Linq.XElement(views.Single(v => (string)v.Attribute("name") == "hiid").Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "FittingIdentity")));
            model.RuntimeMemoryMap.Element("views").Add(new System.Xml.Linq.XElement(views.Single(v => (string)v.Attribute("name") == "aufw_pack")));

        }

        IContainer container = null;
        IContainer Join(IServiceCollection services)
        {
            container = new Container().WithDependencyInjectionAdapter();
            new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(container);
            new Galmeria.Phoenix.HardwareAbstraction.Composition.ContainerConfiguration().Configure(container);
            container.Populate(services);
            container.RegisterInstance(broker, IfAlreadyRegistered.Replace);
            return container;
        }

        Host host = null;
        if (airConduction)
        {
            // The device layer as the device-layer tests compose it (their host, on the stand-in's wired medium and its instrument
            // model), the fitting software's services and the installed product models in it.
            host = new Host(services =>
            {
                new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(services);
                new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
                // The instruments the fitting software fits, as its start's container build (176) registers them.
                services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new Galmeria.Phoenix.Application.Bootstrapper.AllInstrumentFilterProvider());
            }, model =>
            {
                ProductModels.Describe(model, constants, variants, components, programUnits, hipc, Simulated);
                model.Container = services => Join(services);
            });
        }
        else
        {
            var services = new ServiceCollection();
            new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(services);
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
            Syrora.MpConfig.Composition.ContainerConfiguration.Configure(services);
            // The device layer's Windows composition runs its Windows parts (122: the medium detection manager over the host's
            // programming media, here the wired medium of the hearing-instrument stand-in), then the shared one.
            new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(services);
            services.AddSingleton<Syrora.MpHal.MediumService.IMediumDetection>(new HearingInstrument.StandIn.WiredMediumDetection());
            services.AddSingleton<Syrora.MpHal.MediumService.IMediumService>(
                new HearingInstrument.StandIn.HearingInstrumentMediumService(new HearingInstrument.StandIn.HearingInstrumentDevice(), "Left"));
            new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(services);
            Syrora.MpHal.Composition.Common.Extensions.EmulationComposition.Composition.Configure(services);
            new Syrora.MpHal.Composition.Extensions.ContainerConfiguration().Configure(services);
            services.AddProductModels(constants, variants, components, programUnits, hipc);
            Join(services);
        }

        // The fitted instrument on the left, first fitted with NAL-NL2 through the prescription engine: the tests' instrument model
        // as a bone-anchored instrument, whose vent compensation is none.
        var audiogram = new Sideable<AudiogramSet>
        {
            Left = new AudiogramSet { ACAudiogram = new Audiogram { Frequencies = [250, 500, 1000, 2000, 4000], Values = [20, 30, 40, 50, 60] } },
            Right = new AudiogramSet { ACAudiogram = new Audiogram { Frequencies = [250, 500, 1000, 2000, 4000], Values = [20, 30, 40, 50, 60] } },
        };
        var client = new Syrora.AudiologyService.ClinicalPatientData { AgeInMonths = 600, Gender = GenderId.Female, FittingRationaleId = "FVM.FittingRationale.NALNL2", MeasuredAudiograms = audiogram };
        var preferences = new HcpPreferenceData { RemSoftInputLevel = 55, AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        var key = new HipcConfiguration
        {
            Properties =
            [
                new StringProperty("HIPC.Style", "HIPC.Style.MiniRite"), new StringProperty("HIPC.Earpiece", "HIPC.Earpiece.OpenDome"), new StringProperty("HIPC.Vent", "HIPC.Vent.Vent3mm"),
                new StringProperty("HIPC.FittingLevel", "HIPC.FittingLevel.Level85"), new StringProperty("HIPC.HearingDeviceType", airConduction ? "HIPC.HearingDeviceType.HI" : "HIPC.HearingDeviceType.BAHS"),
                new StringProperty("HIPC.InternalInstrumentModel", ProductModels.InternalInstrumentModel), new VersionProperty { Name = "ReleasePackageVersion", Value = ProductModels.ReleasePackageVersion },
            ],
        };
        if (airConduction)
        {
            // The simulation model's generic model and platform; the acoustics under the names the instrument model's HIID interface
            // gives them (its 3 mm vent is vent A).
            key.Properties = [.. key.Properties.Where(property => property.Name != "HIPC.Vent"), new StringProperty("HIPC.GenericModel", "HIPC.GenericModel.GM7"),
                new StringProperty("HIPC.HardwarePlatform", "HIPC.HardwarePlatform.HP1"), new StringProperty("HIPC.RemovableSpeaker", "HIPC.RemovableSpeaker.Yes"),
                new StringProperty("HIPC.Vent", "HIPC.Vent.A"), new StringProperty("HIPC.EarPiece", "HIPC.EarPiece.A"), new StringProperty("HIPC.Hook", "HIPC.Hook.B"),
                new StringProperty("HIPC.Tubing", "HIPC.Tubing.B"), new StringProperty("HIPC.FittingLevelAcoustics", "HIPC.FittingLevelAcoustics.A")];
        }

        var engine = container.Resolve<Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.IPrescriptionEngine>();
        var instruments = new Sideable<InstrumentSelectionData>
        {
            Left = new InstrumentSelectionData { InstrumentKey = key, InstrumentGeneration = "1.0", Programs = engine.PrescribePrograms(client, preferences, new Sideable<HipcConfiguration> { Left = key }).Left },
        };
        if (airConduction)
        {
            // What the connected instrument holds of its identity (its pin code, device name and companion).
            (instruments.Left.PinCode, instruments.Left.GapDeviceName, instruments.Left.CompanionSerialNumber) = ("0000", "Stand-in HI", "20264712");
        }

        Assert.True(container.Resolve<ISessionStorage>().TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            // The client's session is loaded (its instrument, once connected, is programmed with what the session commits).
            create.Session.IsCompleted = airConduction;
            create.Session.InstrumentSelection = instruments;
            create.Session.HISystemConfiguration = engine.PrescribeProdRegs(client, instruments, preferences);
            // The fitting read from the instrument also carries the registers the gain trimmer reads: its (unmeasured) feedback
            // limit, real-ear compensation, adaptation manager, volume control and vent compensation.
            var left = create.Session.HISystemConfiguration.HIProdRegs.Left;
            VectorDoubleProdRegs Vector(string name, double value) => new() { Name = name, Value = Enumerable.Repeat(value, bands.Length).ToArray() };
            MatrixDoubleProdRegs Matrix(string name) => new() { Name = name, Value = Enumerable.Range(0, 4).Select(_ => new double[bands.Length]).ToArray() };
            ProdRegsUnit[] read =
            [
                new ProdRegsUnit { Name = "FeedbackLimit", VectorDouble = [Vector("GainLimitFor0dBLoopgain", 45)], StringValue = [new StringProdRegs { Name = "LimitHasBeenMeasured", Value = "False" }] },
                new ProdRegsUnit { Name = "RealEarCompensation", VectorDouble = [Vector("RECDD", 0)] },
                new ProdRegsUnit { Name = "AdaptationManagerGlobal", StringValue = [new StringProdRegs { Name = "Mode", Value = "Manual" }],
                    DoubleValue = [new DoubleProdRegs { Name = "CurrentStep", Value = 0 }, new DoubleProdRegs { Name = "EndStep", Value = 0 }] },
                new ProdRegsUnit { Name = "VolumeControlGlobal", StringValue = [new StringProdRegs { Name = "ReserveGain", Value = "5dB" }, new StringProdRegs { Name = "Type", Value = "SmallLinear" }] },
            ];
            left.GeneralUnits = (left.GeneralUnits ?? []).Concat(read.Where(unit => left.GeneralUnits?.Any(prescribed => prescribed.Name == unit.Name) != true)).ToArray();
            foreach (var program in left.ProgramUnits)
            {
                program.ProgramUnits = program.ProgramUnits.Concat(
                [
                    new ProdRegsUnit { Name = "VentCompensation", MatrixDouble = [Matrix("AppliedLinear"), Matrix("AppliedNonLinear")] },
                    new ProdRegsUnit { Name = "AdaptationManager", MatrixDouble = [Matrix("CurrentStepChange"), Matrix("PrescribedStepChange")] },
                    new ProdRegsUnit { Name = "VolumeControl", DoubleValue = [new DoubleProdRegs { Name = "VolumeControlMaxLimitLocal", Value = 0 }, new DoubleProdRegs { Name = "VolumeControlMinLimitLocal", Value = 0 }] },
                ]).ToArray();
            }
            create.Session.HISystemConfiguration = create.Session.HISystemConfiguration.GenerateLocators();
            create.Session.FittingControlState = new FittingControlState();
            create.Session.HcpPreferences = preferences;
            create.Session.ClientData = new ClientData
            {
                ClinicalPatient = new ClinicalPatient
                {
                    AgeInMonths = 600, Gender = GenderId.Female, FittingRationaleId = "FVM.FittingRationale.NALNL2", LanguageCategory = LanguageCategoryId.NonTonal, Audiometry = new Audiometry { AudiometryTransducer = AudiometryTransducer.CrossPhones },
                    // The client's real-ear data as the new session holds it, its RECD predicted for a foam plug.
                    RealEarData = create.Session.ClientData.ClinicalPatient.RealEarData,
                    MeasuredAudiograms = audiogram,
                },
            };
            foreach (var ear in new[] { create.Session.ClientData.ClinicalPatient.RealEarData.Left, create.Session.ClientData.ClinicalPatient.RealEarData.Right })
            {
                (ear.DataOriginRECD, ear.RECDMeasurementSetup) = (RealEarDataOrigin.Predicted, RECDMeasurementSetup.ITEFoamPlug);
            }

            create.Commit();
        }

        if (host != null)
        {
            // The instrument is connected in the fitting session's medium connection.
            var port = host.ConnectAsync(Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive).GetAwaiter().GetResult();
            Assert.True(container.Resolve<IMediumConnectionStorage>().TryGetOrCreateMediumConnectionForWrite("session", out var medium));
            using (medium)
            {
                medium.Session.MediumConnectionId = "session";
                medium.Session.FittingSessionId = SessionId;
                medium.Session.ConnectionState = new Sideable<InstrumentConnectionState> { Left = new InstrumentConnectionState
                {
                    CommunicationPort = port, ConnectionStatus = InstrumentConnectionStatus.Connected, PersistenceStatus = InstrumentPersistenceStatus.Persisted,
                } };
                medium.Commit();
            }
        }

        return container;
    }
}
