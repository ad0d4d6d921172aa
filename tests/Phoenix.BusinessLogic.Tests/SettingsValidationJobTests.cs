using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class SettingsValidationJobTests
{
    /// <summary>
    /// Loading a saved fitting session aligns its trimmer grid with the gain curve (SessionManagerWrapper's
    /// ValidateTrimmerGridAlignment); a session of a generation-5 instrument loads unchanged.
    /// </summary>
    [Fact]
    public void ASavedSessionOfAGeneration5InstrumentLoadsUnchanged()
    {
        using var provider = ExportComposition.Compose(model => ProductModels.Describe(model, new(), new()), _ => { });
        var instruments = FirstFitJobTests.LeftInstrument();
        instruments.Left.InstrumentGeneration = "5.0";
        var session = new SessionData { SessionId = "session-5", InstrumentSelection = instruments, IsSaved = true };

        Assert.False(provider.GetRequiredService<ISettingsValidationEngine>().EnforceAlignmentOfTrimmerGridAndGainCurve(session));
    }
}
