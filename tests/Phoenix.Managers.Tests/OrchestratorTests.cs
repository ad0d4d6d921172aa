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

    [Fact]
    public async Task TheOrchestratorFitsTheDetectedHearingAidAndTheSessionIsSaved()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var host = DetectConnectTests.Compose(null,
            // The program templates of the instrument's platform (its first program slot takes the general program).
            new Dictionary<string, string[]> { ["FVM.UserProgramTemplates"] = ["PTM.Template.General"], ["PTM.ProgramSlot"] = ["PTM.ProgramSlot.Slot1"] },
            // The property values of the instrument model's acoustics the prescription reads.
            new Dictionary<string, Dictionary<string, string>>
            {
                ["HIPC.Earpiece.Mould"] = new() { ["Type"] = "Mould" },
                ["HIPC.Earpiece.Dome"] = new() { ["Type"] = "Dome" },
                ["HIPC.FittingLevel.Level85"] = new() { ["Level"] = "85" },
            }.Concat(Vents.Select(vent => KeyValuePair.Create(vent.Key, new Dictionary<string, string> { ["EquivalentDiameter"] = vent.Value }))).ToDictionary(),
            // The constants of the instrument's platform the prescription reads (its bands, feedback limit, soft gain limits).
            new Dictionary<string, object>
            {
                ["ASTHI.GainMPOInterfaceCenterFrequencies"] = Bands,
                ["ASTHI.IGMaxInterfaceCenterFrequencies"] = Bands,
                ["CACP.PredictedFeedbackLimit2"] = Enumerable.Repeat(45.0, Bands.Length).ToArray(),
                ["FSPlatform.MinStIGSoft"] = 0.0,
                ["FSPlatform.LFDelta"] = 0.0,
            },
            // The instrument (a RIC) also takes a mould (the earpiece prescribed for a RIC) with the vents from closed to 4 mm.
            model =>
            {
                model.AcousticalModel.Element("HookRelations").Element("HookRelation").Add(new System.Xml.Linq.XElement("Earpiece", new System.Xml.Linq.XAttribute("Id", "HIPC.Earpiece.Mould")));
                model.AcousticalModel.Element("VentRelations").Add(new System.Xml.Linq.XElement("Earpiece", new System.Xml.Linq.XAttribute("Id", "HIPC.Earpiece.Mould"),
                    Vents.Select(vent => new System.Xml.Linq.XElement("Vent", new System.Xml.Linq.XAttribute("Id", vent.Key)))));
            });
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
            using (var transaction = host.Get<ISessionStorage>().GetSessionForWrite(DetectConnectTests.SessionId))
            {
                transaction.Session.ClientData = new ClientData
                {
                    ClinicalPatient = new ClinicalPatient
                    {
                        AgeInMonths = 540, Gender = GenderId.Female, LanguageCode = "English", FittingRationaleId = "FVM.FittingRationale.NALNL2",
                        MeasuredAudiograms = new Sideable<AudiogramSet> { Left = new AudiogramSet { ACAudiogram = new Audiogram { Frequencies = [250, 500, 1000, 2000, 4000, 8000], Values = [20, 25, 35, 50, 65, 70] } } },
                    },
                    SocialClient = new SocialClient(),
                };
                transaction.Session.FittingControlState.FittingMode = FittingMode.InitialFit;
                transaction.Session.HcpPreferences.AdultDefaultRationale = "FVM.FittingRationale.NALNL2";
                transaction.Commit();
            }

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
        }
        finally
        {
            File.Delete(databasePath);
        }
    }
}
