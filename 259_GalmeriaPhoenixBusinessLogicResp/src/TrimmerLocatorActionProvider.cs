/*
 * Static builders for the two delegate roles TrimmerExecutor takes. Locator methods are iterators
 * that yield one or two fixed TrimmerLocators for a side and program slot. The combined variants
 * reuse the single ones through Single(). Action methods validate their arrays and pair locator[i]
 * with trimmer[i]. Matrix actions get a constant delta matrix over the trimmer's own level and
 * frequency grid; scalar actions set a fixed string value.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine;

internal static class TrimmerLocatorActionProvider
{
    /// <summary>
    /// Yields gain first, then MPO, so TrimmerExecutor applies the gain change before the MPO
    /// change.
    /// </summary>
    internal static IEnumerable<TrimmerLocator> GetGainAndMPOLocator(StrictSide side, ProgramSlot programSlot)
    {
        // Add gain locator
        yield return GetGainLocator(side, programSlot).Single();

        // Add MPO locator
        yield return GetMPOLocator(side, programSlot).Single();
    }

    /// <summary>
    /// This is the same as GetGainAndMPOLocator except that the first locator targets
    /// GainLimitedToFeedback.
    /// </summary>
    internal static IEnumerable<TrimmerLocator> GetFeedbackGainAndMPOLocator(StrictSide side, ProgramSlot programSlot)
    {
        // Add gain locator
        yield return GetFeedbackGainLocator(side, programSlot).Single();

        // Add MPO locator
        yield return GetMPOLocator(side, programSlot).Single();
    }

    internal static IEnumerable<TrimmerLocator> GetGainLocator(StrictSide side, ProgramSlot programSlot)
    {
        // Add gain locator
        TrimmerLocator gainLocator = new TrimmerLocator(SystemPart.PartInEarL, side, programSlot, "Gain", "Gain");
        yield return gainLocator;
    }

    internal static IEnumerable<TrimmerLocator> GetMPOLocator(StrictSide side, ProgramSlot programSlot)
    {
        // Add MPO locator
        TrimmerLocator mpoLocator = new TrimmerLocator(SystemPart.PartInEarL, side, programSlot, "Gain", "MPO");
        yield return mpoLocator;
    }

    internal static IEnumerable<TrimmerLocator> GetPhoneAttenuationLocator(StrictSide side, ProgramSlot programSlot)
    {
        // Add too loud locator
        TrimmerLocator tooLoudLocator = new TrimmerLocator(SystemPart.AlgorithmsAndIO, null, null, "InputSourceGlobal", "GlobalPhoneProgramAttenuation");
        yield return tooLoudLocator;
    }

    internal static IEnumerable<TrimmerLocator> GetFeedbackGainLocator(StrictSide side, ProgramSlot programSlot)
    {
        // Add feedback gain locator
        TrimmerLocator feedbackGainLocator = new TrimmerLocator(SystemPart.PartInEarL, side, programSlot, "Gain", "GainLimitedToFeedback");
        yield return feedbackGainLocator;
    }

    internal static IEnumerable<TrimmerLocator> GetFrequencyLoweringEnableLocator(StrictSide side, ProgramSlot programSlot)
    {
        // Add enable sbe locator
        TrimmerLocator enableSbeLocator = new TrimmerLocator(SystemPart.PartInEarL, side, programSlot, "FrequencyLowering", "FrequencyLoweringEnable");
        yield return enableSbeLocator;
    }

    /// <summary>
    /// Delta has one row per level and one column per frequency, with 200 in every cell; a trimmer
    /// with 3 levels and 8 frequencies gets a 3×8 matrix. Levels, Frequencies and
    /// CrossoverFrequencies are taken from the trimmer so the delta lines up with its grid.
    /// </summary>
    internal static MatrixTrimmerAction[] GetMatrixMaxTrimmerAction(TrimmerLocator[] locator, MatrixTrimmer[] matrixTrimmer)
    {
        TrimmerSanityCheck(locator, matrixTrimmer);

        MatrixTrimmerAction[] actions = new MatrixTrimmerAction[locator.Length];
        for (int i = 0; i < locator.Length; i++)
        {
            int numberOfFrequencies = matrixTrimmer[i].Frequencies.Length;
            int numberOfLevels = matrixTrimmer[i].Levels.Length;

            MatrixTrimmerAction action = new MatrixTrimmerAction()
            {
                Locator = locator[i],
                Levels = matrixTrimmer[i].Levels,
                Frequencies = matrixTrimmer[i].Frequencies,
                CrossoverFrequencies = matrixTrimmer[i].CrossoverFrequencies,
                Delta = DoubleMatrixExtensions.Create(rows: numberOfLevels, columns: numberOfFrequencies, 200)
            };

            actions[i] = action;
        }

        return actions;
    }

    /// <summary>
    /// This mirrors GetMatrixMaxTrimmerAction with -200 in every cell.
    /// </summary>
    internal static MatrixTrimmerAction[] GetMatrixMinTrimmerAction(TrimmerLocator[] locator, MatrixTrimmer[] matrixTrimmer)
    {
        TrimmerSanityCheck(locator, matrixTrimmer);

        MatrixTrimmerAction[] actions = new MatrixTrimmerAction[locator.Length];
        for (int i = 0; i < locator.Length; i++)
        {
            int numberOfFrequencies = matrixTrimmer[i].Frequencies.Length;
            int numberOfLevels = matrixTrimmer[i].Levels.Length;

            MatrixTrimmerAction action = new MatrixTrimmerAction()
            {
                Locator = locator[i],
                Levels = matrixTrimmer[i].Levels,
                Frequencies = matrixTrimmer[i].Frequencies,
                CrossoverFrequencies = matrixTrimmer[i].CrossoverFrequencies,
                Delta = DoubleMatrixExtensions.Create(rows: numberOfLevels, columns: numberOfFrequencies, -200)
            };

            actions[i] = action;
        }

        return actions;
    }

    internal static TrimmerAction[] GetPhoneAttenuationToDefaultTrimmerAction(TrimmerLocator[] locator, Trimmer[] trimmer)
    {
        TrimmerSanityCheck(locator, trimmer);

        TrimmerAction[] actions = new TrimmerAction[locator.Length];
        for (int i = 0; i < locator.Length; i++)
        {
            // The trimmer array is only length-checked; its contents are never read, and every
            // locator gets the value "Default".
            actions[i] = new TrimmerAction() { Locator = locator[i], Value = "Default" };
        }

        return actions;
    }

    internal static TrimmerAction[] GetFrequencyLoweringEnableToOffTrimmerAction(TrimmerLocator[] locator, Trimmer[] trimmer)
    {
        TrimmerSanityCheck(locator, trimmer);

        TrimmerAction[] actions = new TrimmerAction[locator.Length];
        for (int i = 0; i < locator.Length; i++)
        {
            // As with the phone attenuation action, only the array length is checked, and every
            // locator gets "Off".
            actions[i] = new TrimmerAction() { Locator = locator[i], Value = "Off" };
        }

        return actions;
    }

    /// <summary>
    /// Both arrays must be non-empty and of equal length, because the action loops index
    /// matrixTrimmer[i] for each locator i.
    /// </summary>
    private static void TrimmerSanityCheck(TrimmerLocator[] locator, MatrixTrimmer[] matrixTrimmer)
    {
        if (locator.Length == 0)
        {
            throw new ArgumentException("Length of argument TrimmerLocator[] is 0.");
        }
        if (matrixTrimmer.Length == 0)
        {
            throw new ArgumentException("Length of argument MatrixTrimmer[] is 0.");
        }
        if (locator.Length != matrixTrimmer.Length)
        {
            throw new ArgumentException("Length of arguments don't match.");
        }
    }

    /// <summary>
    /// The scalar-trimmer counterpart, with the same three checks.
    /// </summary>
    private static void TrimmerSanityCheck(TrimmerLocator[] locator, Trimmer[] trimmer)
    {
        if (locator.Length == 0)
        {
            throw new ArgumentException("Length of argument TrimmerLocator[] is 0.");
        }
        if (trimmer.Length == 0)
        {
            throw new ArgumentException("Length of argument Trimmer[] is 0.");
        }
        if (locator.Length != trimmer.Length)
        {
            throw new ArgumentException("Length of arguments don't match.");
        }
    }
}
