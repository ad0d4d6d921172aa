/*
 * Decides whether a gain adjustment on one side needs a 6 kHz warning. It reads the Program1
 * feedback-limited gain matrix trimmer from both the original and the gain-adjusted session
 * through the trimmer engine. Then it compares their gain at 6000 per level, and any rise above 10
 * gives true.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

[Export(typeof(IHighFrequencySafetyCheck))]
public class HighFrequencySafetyCheck : IHighFrequencySafetyCheck
{
    private readonly ITrimmerEngine trimmerEngine;

    [ImportingConstructor]
    public HighFrequencySafetyCheck(ITrimmerEngine trimmerEngine)
    {
        this.trimmerEngine = trimmerEngine;
    }

    public bool Check(StrictSide side, SessionData originalSession, SessionData gainAdjustedSession)
    {
        MatrixTrimmer gainTrimmer = GetGainTrimmer(originalSession, side);
        MatrixTrimmer adjustedGainTrimmer = GetGainTrimmer(gainAdjustedSession, side);
        // A trimmer missing from either session counts as no warning rather than an error.
        if (gainTrimmer == null || adjustedGainTrimmer == null)
        {
            return false;
        }

        return Is6KHzWarningNeeded(gainTrimmer, adjustedGainTrimmer);
    }

    private bool Is6KHzWarningNeeded(MatrixTrimmer originalMatrixTrimmer, MatrixTrimmer gainAdjustedMatrixTrimmer)
    {
        // Rows are indexed by the original trimmer's level count, so the adjusted trimmer must
        // have at least as many value rows.
        for (var i = 0; i < originalMatrixTrimmer.Levels.Length; i++)
        {
            var spectrum1 = new Spectrum { Frequencies = originalMatrixTrimmer.Frequencies, Values = originalMatrixTrimmer.Value[i] };
            var spectrum2 = new Spectrum
            {
                Frequencies = gainAdjustedMatrixTrimmer.Frequencies,
                Values = gainAdjustedMatrixTrimmer.Value[i]
            };

            var gainAt6Khz = spectrum1.GetValue(6000);
            var gainAdjustedAt6KHz = spectrum2.GetValue(6000);

            var gainAdjustment = gainAdjustedAt6KHz - gainAt6Khz;
            // Strictly greater: original 20 and adjusted 31 gives 11 and a warning, while adjusted
            // 30 gives exactly 10 and no warning.
            if (gainAdjustment > 10)
            {
                return true;
            }
        }

        return false;
    }

    private MatrixTrimmer GetGainTrimmer(SessionData sessionData, StrictSide side)
    {
        var trimmerParameter = new TrimmerParameter(sessionData);
        // Only the side varies; the program slot, unit and trimmer name are fixed in the locator
        // text.
        var locator = TrimmerLocator.Parse($"SystemPart=HearingInstrument\\Side={side.ToString()}\\ProgramSlot=Program1\\Unit=Gain\\Name=GainStigLimitedToFeedback");

        // With one locator requested, the first matrix trimmer is the one wanted, and an empty
        // result gives null.
        return this.trimmerEngine.GetMatrixTrimmers(trimmerParameter, new[] { locator }).FirstOrDefault();
    }
}
