using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.FineTuning.Tests;

public class TrimmerTests
{
    private const string SessionId = "fitting-trim";

    private static SystemProdRegs Settings(string powerBass) => new SystemProdRegs
    {
        BinauralUnits = Array.Empty<ProdRegsUnit>(),
        HIProdRegs = new Sideable<HIProdRegs>
        {
            Left = new HIProdRegs
            {
                GeneralUnits = Array.Empty<ProdRegsUnit>(),
                ProgramUnits = new[]
                {
                    new ProgramProdRegs
                    {
                        ProgramId = ProgramId.P1,
                        ProgramUnits = new[] { new ProdRegsUnit { Name = "PowerBass", StringValue = new[] { new StringProdRegs { Name = "PowerBass", Value = powerBass } } } },
                    },
                },
            },
        },
    }.GenerateLocators();

    [Fact]
    public void ATrimmerIsFineTunedThroughTheTrimmerEngineAndTheChangeIsUndone()
    {
        var broker = new RecordingEventBroker();
        using var provider = Composition.TrimmerBusinessLogic(broker);
        var storage = provider.GetRequiredService<ISessionStorage>();
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        var undoRedo = provider.GetRequiredService<IUndoRedoManager>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
            {
                Programs = new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.ProgramTemplate.General", RationaleName = "FVM.FittingRationale.VACPlus" } } },
            } };
            create.Session.HISystemConfiguration = Settings("Off");
            create.Commit();
        }

        string path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "PowerBass", "PowerBass").ToString();
        var before = Assert.Single(trimmers.GetTrimmers(SessionId, new[] { path }));
        Assert.Equal("Off", before.Value);
        Assert.Equal(new[] { "Off", "On" }, before.PossibleValues);

        undoRedo.CreateUndoAction(SessionId, "Power bass on");
        trimmers.ModifyTrimmer(SessionId, new[] { new Trimmer { Path = path, Value = "On" } });
        Assert.Equal("On", Assert.Single(trimmers.GetTrimmers(SessionId, new[] { path })).Value);

        undoRedo.Undo(SessionId, 1);
        Assert.Equal("Off", Assert.Single(trimmers.GetTrimmers(SessionId, new[] { path })).Value);
    }
}
