using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class InstrumentSelectionJobTests
{
    private sealed class SelectionBroker : AbstractEventBroker
    {
        internal StrictSide[] SelectedSides { get; private set; }

        public override void SelectionChanged(string fittingSessionId, StrictSide[] sides, string requestId) => SelectedSides = sides;
    }

    /// <summary>The selection engine (263) with the engines it calls, as the program composes them.</summary>
    internal static readonly System.Reflection.Assembly[] SelectionEngineAssemblies =
    {
        typeof(InstrumentSelectionManager).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.CROSEngine.ICROSEngine).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticsManager).Assembly,
        Type.GetType("Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.InSituAudiometryEngineImplementation, Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine")!.Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectEngine.ConnectEngineWrapperImplementation).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.SessionStorage.Storage).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.SelectionEngine.IInstrumentSelectionEngine).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.SelectionEngine.InstrumentSelectionEngineImplementation).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ConfigurationFacadeFactory).Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.ClientEngine.IClinicalDataEngine).Assembly,
        Type.GetType("Galmeria.Phoenix.BusinessLogic.AutoFitEngine.AutoFitEngineImplementation, Galmeria.Phoenix.BusinessLogic.AutoFitEngine")!.Assembly,
        Type.GetType("Galmeria.Phoenix.BusinessLogic.EventBroker.FittingEngineEventBrokerSuspensionSupport, Galmeria.Phoenix.BusinessLogic.EventBroker")!.Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.ActionQueue.ActionQueue).Assembly,
        typeof(Syrora.AudiologyService.RestoreSettingsService.IRestoreSettingsService).Assembly,
        Type.GetType("Syrora.AudiologyService.RestoreSettingsService.RestoreSettingsService, Syrora.AudiologyService.RestoreSettingsService")!.Assembly,
        Type.GetType("Syrora.AudiologyService.ProgramService.ProgramInfoHandler, Syrora.AudiologyService.ProgramService")!.Assembly,
        Type.GetType("Galmeria.Phoenix.BusinessLogic.ProgramEngine.ProgramInfoHandler, Galmeria.Phoenix.BusinessLogic.ProgramEngine")!.Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.TinnitusEngine.TinnitusEngineImplementation).Assembly,
        Type.GetType("Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine.ValidateLocalControls, Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine")!.Assembly,
        typeof(Galmeria.Phoenix.BusinessLogic.ReprescribeEngine.IReprescribeEngine).Assembly,
        Type.GetType("Galmeria.Phoenix.BusinessLogic.ReprescribeEngine.ReprescribeEngine, Galmeria.Phoenix.BusinessLogic.ReprescribeEngine")!.Assembly,
    };

    [Fact]
    public void AnInstrumentSelectedForANewSessionIsStoredWithItsPrescribedFitting()
    {
        var broker = new SelectionBroker();
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            }, null, ProductModels.MiniRite,
            services => services.AddSingleton<IFittingEngineEventBroker>(broker),
            SelectionEngineAssemblies);
        var client = FirstFitJobTests.Client();
        var session = new SessionData
        {
            SessionId = "session-s",
            ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = client.AgeInMonths, Gender = client.Gender, FittingRationaleId = client.FittingRationaleId, MeasuredAudiograms = client.MeasuredAudiograms } },
            HcpPreferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" },
            FittingControlState = new FittingControlState(),
        };
        var key = FirstFitJobTests.LeftInstrument().Left.InstrumentKey;
        key.Properties = key.Properties.Concat(new PropertyBase[]
        {
            new StringProperty { Name = "HIPC.GenericModel", Value = "HIPC.GenericModel.GM7" },
            new StringProperty { Name = "HIPC.Style", Value = "HIPC.Style.MiniRITE" },
            new StringProperty { Name = "HIPC.AudiologicalStyle", Value = "HIPC.AudiologicalStyle.RITE" },
            new StringProperty { Name = "HIPC.StyleCategory", Value = "HIPC.StyleCategory.Standard" },
            new StringProperty { Name = "HIPC.RemovableSpeaker", Value = "HIPC.RemovableSpeaker.Yes" },
        }).ToArray();

        provider.GetRequiredService<InstrumentSelectionManager>().SelectInstruments(session,
            new Sideable<InstrumentKey> { Left = new InstrumentKey { InstrumentId = key, InstrumentGeneration = "1.0" } }, null, "request-1");

        Assert.Equal(new[] { StrictSide.Left }, broker.SelectedSides);
        Assert.Equal(ProductModels.InternalInstrumentModel, session.InstrumentSelection.Left.InstrumentKey.ProductModel());
        Assert.NotNull(session.HISystemConfiguration.HIProdRegs.Left);
    }
}
