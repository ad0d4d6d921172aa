/*
 * Tests the binaural and general settings validation engines over hand-built sessions whose only
 * setting is the PowerBass unit's BassBoostStrength string. The shipped validation data documents
 * are loaded into the composition. One test finds, reports and fixes a value that differs between
 * left and right. The other checks that an adapted, saved session with valid settings keeps its
 * saved state after the prescription check.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.FineTuning.Tests;

public class SettingsValidationTests
{
    /// <summary>
    /// The path the engine reports for the mismatching trimmer and takes back when fixing it, with
    /// the side written as * rather than Left or Right.
    /// </summary>
    private const string PowerBassPath = "SystemPart=HearingInstrument\\Side=*\\Unit=PowerBass\\Name=PowerBassStreamerPhone";

    private static InstrumentSelectionData Selection() => new InstrumentSelectionData
    {
        Programs = new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.ProgramTemplate.General", RationaleName = "FVM.FittingRationale.VACPlus" } } },
    };

    /// <summary>
    /// A general PowerBass unit with one string value, plus an empty P1 program unit, so the
    /// per-program settings hold nothing to compare.
    /// </summary>
    private static HIProdRegs Settings(string powerBass) => new HIProdRegs
    {
        GeneralUnits = new[] { new ProdRegsUnit { Name = "PowerBass", StringValue = new[] { new StringProdRegs { Name = "BassBoostStrength", Value = powerBass } } } },
        ProgramUnits = new[] { new ProgramProdRegs { ProgramId = ProgramId.P1, ProgramUnits = Array.Empty<ProdRegsUnit>() } },
    };

    [Fact]
    public void ABinauralSettingThatDiffersBetweenTheInstrumentsIsReportedAsInvalid()
    {
        var provider = Composition.SettingsValidationBusinessLogic(new RecordingEventBroker(),
            new Dictionary<(string, string), XElement>() { [("BinauralSettingsValidationEngine", "SettingsValidationData")] = ResponseTests.Shipped("BinauralSettingsValidationEngine", "SettingsValidationData") });
        var validation = provider.GetRequiredService<IBinauralSettingsValidationEngine>();
        var session = new SessionData
        {
            ClientData = new ClientData { ClinicalPatient = new ClinicalPatient() },
            InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = Selection(), Right = Selection() },
            HISystemConfiguration = new SystemProdRegs
            {
                BinauralUnits = Array.Empty<ProdRegsUnit>(),
                HIProdRegs = new Sideable<HIProdRegs> { Left = Settings("Medium"), Right = Settings("Off") },
            }.GenerateLocators(),
        };

        // Medium on the left against Off on the right is reported as a single string-trimmer
        // mismatch at the PowerBass path.
        Assert.Equal(new[] { BinauralSettingsType.StringTrimmer }, validation.ValidateBinauralSettings(session));
        Assert.Equal(new[] { PowerBassPath }, validation.GetIncompatibleBinauralTrimmers(session));

        // After fixing with Left as the given side, validation finds no mismatch left.
        validation.FixIncompatibleBinauralTrimmers(session, new[] { PowerBassPath }, StrictSide.Left);

        Assert.Empty(validation.ValidateBinauralSettings(session));
    }

    [Fact]
    public void AnAdaptedSessionWhoseSettingsAreAllValidIsNotPrescribedAgain()
    {
        var provider = Composition.SettingsValidationBusinessLogic(new RecordingEventBroker(),
            new Dictionary<(string, string), XElement>() { [("TrimmerEngine", "PossiblyInvalidTrimmers")] = ResponseTests.Shipped("TrimmerEngine", "PossiblyInvalidTrimmers") });
        var session = new SessionData
        {
            IsSaved = true,
            FittingControlState = new FittingControlState { FittingMode = FittingMode.Adapt },
            InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = Selection() },
            HISystemConfiguration = new SystemProdRegs { BinauralUnits = Array.Empty<ProdRegsUnit>(), HIProdRegs = new Sideable<HIProdRegs> { Left = Settings("Medium") } }.GenerateLocators(),
        };

        // The session is saved, in Adapt mode and with only a left instrument. IsSaved still being
        // true shows the check did not prescribe the session again.
        provider.GetRequiredService<ISettingsValidationEngine>().PrescribeSessionIfInvalidTrimmersArePresent(session);

        Assert.True(session.IsSaved);
    }
}
