using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Managers.Tests;

public class OrchestratorTests
{
    private static readonly double[] Bands = [250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000];

    /// <summary>The vents of a mould with their equivalent diameters (mm).</summary>
    private static readonly Dictionary<string, string> Vents = new()
    {
        ["HIPC.Vent.Vent0Point8mm"] = "0.8", ["HIPC.Vent.1mm"] = "1", ["HIPC.Vent.Vent1Point4mm"] = "1.4", ["HIPC.Vent.Vent1Point8mm"] = "1.8",
        ["HIPC.Vent.2mm"] = "2", ["HIPC.Vent.Vent2Point4mm"] = "2.4", ["HIPC.Vent.Vent3mm"] = "3", ["HIPC.Vent.Vent4mm"] = "4",
    };

    /// <summary>The settings map's program units the first fit writes: the feedback limit and anti-feedback the gain's limits read, and the gain (over the 16 bands, the map at 4 levels).</summary>
    private static readonly System.Xml.Linq.XElement[] ProgramUnits = System.Xml.Linq.XElement.Parse(
        "<Units>" +
        "<Unit Name='FeedbackLimit' ProdRegsScope='Program'><Properties><Property Name='GainLimitFor0dBLoopgain' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='120'/>" +
        "<Property Name='LimitHasBeenMeasured' Type='Boolean'/></Properties></Unit>" +
        "<Unit Name='AntiFeedback' ProdRegsScope='Program'><Properties><Property Name='On' Type='String'><Restrictions><Restriction Value='false'/><Restriction Value='true'/></Restrictions></Property>" +
        "<Property Name='Mode' Type='String'><Restrictions><Restriction Value='Default'/><Restriction Value='GainLimitOff'/></Restrictions></Property>" +
        "<Property Name='FeedbackLimit' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='120'/></Properties></Unit>" +
        "<Unit Name='Gain' ProdRegsScope='Program'><Properties><Property Name='KP' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/>" +
        "<Property Name='KpMedium' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/><Property Name='KpLoud' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/>" +
        "<Property Name='KpVeryLoud' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/><Property Name='Map' Type='MatrixDouble' Dimensions='[4,16]' MinValue='-20' MaxValue='80'/>" +
        "<Property Name='PrescribedSoftGain' Type='VectorDouble' Dimensions='[16]' MinValue='-20' MaxValue='80'/><Property Name='Mpo' Type='VectorDouble' Dimensions='[16]' MinValue='0' MaxValue='140'/></Properties></Unit>" +
        "</Units>").Elements().ToArray();

    [Fact]
    public async Task TheOrchestratorFitsTheDetectedHearingAidAndTheSessionIsSaved()
    {
        // The first fit prescribes the gain from the client's audiogram: more loss, more gain.
        var mild = await FitAndSaveAsync([10, 10, 15, 20, 30, 35]);
        var moderate = await FitAndSaveAsync([20, 25, 35, 50, 65, 70]);
        Assert.NotEqual(mild, moderate);
        Assert.True(moderate[0][12] > mild[0][12]);
    }

    /// <summary>Detects the instrument, fits it for a client with the given audiogram and saves the session; gives the fitted gain map.</summary>
    private static async Task<double[][]> FitAndSaveAsync(double[] audiogram)
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var host = Compose();
        try
        {
            // The office on its standalone database (as OfficeSetup.InitializeOffice), with the client being fitted.
            var officeConfiguration = new OfficeConfiguration(Guid.NewGuid().ToString(), 1, "Fitter");
            var connection = host.Get<IOfficeSystemManager>().Connect(new OfficeConnectionParameters
            {
                ApplicationGuid = officeConfiguration.ApplicationGuid,
                UserName = officeConfiguration.UserName,
                ModuleId = officeConfiguration.ModuleId,
                Provider = OfficeId.StandAlone,
                ConnectionString = host.Get<IDbInitialization>().InitializeStandaloneDatabase(
                    new StandaloneDatabaseConfiguration(databasePath, new MigrationOptions(true, Path.GetTempPath())), officeConfiguration),
            });
            var client = host.Get<IOfficeClientManager>().AddClient(connection,
                new OfficeClientData { Summary = new OfficeClientSummary { FirstName = "Ada", LastName = "Lovelace", BirthDate = new DateTime(1960, 12, 10) } });

            // A fitting session for the client, in which the instrument is detected; the client's clinical data as the client's
            // loading leaves them, the fitter's preferred rationale for adults.
            var sessionManager = DryIoc.Resolver.Resolve<ISessionManager>((DryIoc.IResolver)host.Services, "Implementation");
            sessionManager.StartFittingSession(DetectConnectTests.SessionId, connection.ToString(), "1.0.0");
            var instrument = await DetectConnectTests.DetectAsync(host);
            AddClient(host, audiogram);

            // The orchestrator selects the detected instrument (the first fit) and gives the session's summary.
            var orchestrator = DryIoc.Resolver.Resolve<IBusinessLogicOrchestrator>((DryIoc.IResolver)host.Services, "Implementation");
            var summary = orchestrator.SelectInstrumentsAndGetSessionSummary(DetectConnectTests.SessionId,
                new Sideable<InstrumentKey> { Left = new InstrumentKey { InstrumentId = instrument.HipcConfiguration, InstrumentGeneration = "1.0" } });
            Assert.NotNull(summary);

            // Saved as the save screen hands it over (179): the fitted instrument's name, here without other localized texts.
            await sessionManager.SaveSessionDataAsync(DetectConnectTests.SessionId, client.Summary.ClientId.ToString(), new LocalizedFittingInformation
            {
                CommonInformation = Array.Empty<LocalizedInformation>(),
                Information = new Sideable<LocalizedInformation[]> { Left = [new LocalizedInformation { InformationType = LocalizedInformationType.InstrumentName, Information = "Alpha" }], Right = Array.Empty<LocalizedInformation>() },
            });

            var saved = host.Get<ISessionStorage>().GetSessionForRead(DetectConnectTests.SessionId);
            // The first fit gave the instrument its settings; the office holds the session with the fitted instrument.
            Assert.NotNull(saved.HISystemConfiguration.HIProdRegs.Left);
            var office = sessionManager.LoadValidatedOfficeSession(saved.OfficeSession.OfficeSessionId);
            Assert.Equal("Alpha", office.SelectedInstruments.Left);
            return saved.HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1).ProgramUnits
                .Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        }
        finally
        {
            File.Delete(databasePath);
        }
    }

    /// <summary>The business logic on the instrument model the first fit reads (its program templates, acoustics, constants and settings map), with a test's own description of the model last.</summary>
    internal static DeviceLayer.Managers.Tests.Host Compose(Action<DeviceLayer.Engines.Tests.ModelFixture> moreModel = null, Action<IServiceCollection> moreServices = null) =>
        DetectConnectTests.Compose(moreServices,
            // The program templates of the instrument's platform (its first program slot takes the general program, without microphone input).
            new Dictionary<string, string[]> { ["FVM.UserProgramTemplates"] = ["PTM.Template.General"], ["PTM.ProgramSlot"] = ["PTM.ProgramSlot.Slot1"], ["PTM.MicPathInputGain"] = ["PTM.MicPathInputGain.Off"] },
            // The property values of the instrument model's acoustics the prescription reads.
            new Dictionary<string, Dictionary<string, string>>
            {
                ["HIPC.Earpiece.Mould"] = new() { ["Type"] = "Mould" },
                ["HIPC.Earpiece.Dome"] = new() { ["Type"] = "Dome" },
                ["HIPC.FittingLevel.Level85"] = new() { ["Level"] = "85" },
                ["HIPC.FittingLevel.Level100"] = new() { ["Level"] = "100" },
            }.Concat(Vents.Select(vent => KeyValuePair.Create(vent.Key, new Dictionary<string, string> { ["EquivalentDiameter"] = vent.Value }))).ToDictionary(),
            // The constants of the instrument's platform the prescription reads (its bands, feedback limit, soft gain limits).
            new Dictionary<string, object>
            {
                ["ASTHI.GainMPOInterfaceCenterFrequencies"] = Bands,
                ["ASTHI.IGMaxInterfaceCenterFrequencies"] = Bands,
                ["CACP.PredictedFeedbackLimit2"] = Enumerable.Repeat(45.0, Bands.Length).ToArray(),
                // The battery life the instrument selection's snapshot reads.
                ["CACP.BatteryLifeTime"] = 7,
                ["FSPlatform.MinStIGSoft"] = 0.0,
                ["FSPlatform.LFDelta"] = 0.0,
                // The bone-conduction thresholds above which anti-feedback is switched on.
                ["CCP.AudiogramThresholdAFB"] = new[] { new double[] { 250, 500, 1000, 2000, 4000, 8000 }, new double[] { 40, 40, 40, 40, 40, 40 } },
                // The vents' internal response (the vent compensation's): a 10 mm vent as long as the standard one, no leak, 0 dB for 1 and 4 mm.
                ["ASTHI.VentLength"] = 10.0,
                ["ASTHI.StandardVentLength"] = 10.0,
                ["ASTHI.LeakEquivalentDiameter"] = 0.0,
                ["ASTHI.VentResponseDiameters"] = new[] { 1.0, 4.0 },
                ["ASTHI.VentResponseInternal"] = new[] { new double[AudiologicalConstants.StandardSpecificationFrequencies.Length], new double[AudiologicalConstants.StandardSpecificationFrequencies.Length] },
            },
            // The instrument (a RIC) also takes a mould (the earpiece prescribed for a RIC) with the vents from closed to 4 mm.
            model =>
            {
                model.AcousticalModel.Element("HookRelations").Element("HookRelation").Add(new System.Xml.Linq.XElement("Earpiece", new System.Xml.Linq.XAttribute("Id", "HIPC.Earpiece.Mould")));
                model.AcousticalModel.Element("VentRelations").Add(new System.Xml.Linq.XElement("Earpiece", new System.Xml.Linq.XAttribute("Id", "HIPC.Earpiece.Mould"),
                    Vents.Select(vent => new System.Xml.Linq.XElement("Vent", new System.Xml.Linq.XAttribute("Id", vent.Key)))));
                // The settings map holds the units the general program's first fit writes, in the program scope, with their types.
                model.ProdRegsMap.Element("ProdRegsScopes").Add(new System.Xml.Linq.XElement("ProdRegsScope", new System.Xml.Linq.XAttribute("Name", "Program")));
                model.ProdRegsMap.Element("RestrictedVariableTypes").Add(new[] { "Boolean", "VectorDouble", "MatrixDouble" }.Select(type => new System.Xml.Linq.XElement("VariableType", new System.Xml.Linq.XAttribute("Type", type))));
                model.ProdRegsMap.Element("Units").Add(ProgramUnits);
                // The program slots the first fit stores programs in (the general program's, the phone's and TV's shadows) and their templates.
                string[] slots = ["P1", "Autophone", "AutophoneShadow", "TVBox1"], templates = ["PTM.Template.General", "PTM.Template.ShadowCalculated"];
                model.ProdRegsMap.Element("ProdRegsProgramSlots").Add(slots.Select(slot => new System.Xml.Linq.XElement("ProdRegsProgramSlot", new System.Xml.Linq.XAttribute("Name", slot))));
                model.ProdRegsMap.Element("ProdRegsProgramProperties").Add(new[] { ("ProgramSlot", slots), ("ProgramTemplate", templates) }.Select(property => new System.Xml.Linq.XElement("ProdRegsProgramProperty",
                    new System.Xml.Linq.XAttribute("Name", property.Item1), new System.Xml.Linq.XAttribute("Type", "String"),
                    new System.Xml.Linq.XElement("Restrictions", property.Item2.Select(value => new System.Xml.Linq.XElement("Restriction", new System.Xml.Linq.XAttribute("Value", value)))))));
                model.ProdRegsMap.Element("ProgramTemplateGroups").Add(System.Xml.Linq.XElement.Parse(
                    "<ProgramTemplateGroup Name='Shadow'><ProgramTemplates><ProgramTemplate Name='PTM.Template.ShadowCalculated'/></ProgramTemplates><Units/></ProgramTemplateGroup>"));
                model.ProdRegsMap.Element("ProgramTemplateGroups").Add(new System.Xml.Linq.XElement("ProgramTemplateGroup", new System.Xml.Linq.XAttribute("Name", "General"),
                    new System.Xml.Linq.XElement("ProgramTemplates", new System.Xml.Linq.XElement("ProgramTemplate", new System.Xml.Linq.XAttribute("Name", "PTM.Template.General"))),
                    new System.Xml.Linq.XElement("Units", ProgramUnits.Select(unit => new System.Xml.Linq.XElement("Unit", new System.Xml.Linq.XAttribute("Link", (string)unit.Attribute("Name")))))));
                // The instrument's acoustical model key also names the mould and its vents.
                foreach (var (name, part, value) in Vents.Keys.Select((vent, index) => ("Vent", vent["HIPC.Vent.".Length..], index + 4)).Append(("EarPiece", "Mould", 4)))
                {
                    model.HiidInterface.Document.Descendants("Property").Single(p => (string)p.Attribute("Name") == name && p.Attribute("Link") != null).Element("Restrictions").Add(
                        new System.Xml.Linq.XElement("Restriction", new System.Xml.Linq.XAttribute("Value", part)));
                    model.HiidMappings.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == name).Element("Enumerations").Add(
                        new System.Xml.Linq.XElement("Enumeration", new System.Xml.Linq.XAttribute("ID", part), new System.Xml.Linq.XAttribute("Value", value)));
                }

                // The identity registers a first fit writes empty (no PIN code, wireless name or companion yet) hold the empty value too.
                foreach (var (name, value) in new[] { ("FittingPassword", 1), ("gap_device_name", 0), ("companion_serial_number", 0) })
                {
                    model.HiidMappings.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == name).Element("Enumerations").Add(
                        new System.Xml.Linq.XElement("Enumeration", new System.Xml.Linq.XAttribute("ID", ""), new System.Xml.Linq.XAttribute("Value", value)));
                }

                moreModel?.Invoke(model);
            });

    /// <summary>The client's clinical data as the client's loading leaves them in the session (an audiogram of the left ear), the fitter's preferred rationale for adults.</summary>
    internal static void AddClient(DeviceLayer.Managers.Tests.Host host, double[] audiogram)
    {
        using (var transaction = host.Get<ISessionStorage>().GetSessionForWrite(DetectConnectTests.SessionId))
        {
            transaction.Session.ClientData = new ClientData
            {
                ClinicalPatient = new ClinicalPatient
                {
                    AgeInMonths = 540, Gender = GenderId.Female, LanguageCode = "English", FittingRationaleId = "FVM.FittingRationale.NALNL2",
                    MeasuredAudiograms = new Sideable<AudiogramSet> { Left = new AudiogramSet { ACAudiogram = new Audiogram { Frequencies = [250, 500, 1000, 2000, 4000, 8000], Values = audiogram } } },
                },
                SocialClient = new SocialClient(),
            };
            transaction.Session.FittingControlState.FittingMode = FittingMode.InitialFit;
            transaction.Session.HcpPreferences.AdultDefaultRationale = "FVM.FittingRationale.NALNL2";
            transaction.Commit();
        }
    }
}
