using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
// using Galmeria.Phoenix.Types.Extensions;

namespace Galmeria.Phoenix.BusinessLogic;

public static class InstrumentSelectionDataExtensions
{
    /// <summary>
    /// Creates an AcousticsConfiguration for the InstrumentSelectionData based on its instrument key details.
    /// </summary>
    /// <param name="selection">The InstrumentSelectionData to use for creating the AcousticsConfiguration</param>
    public static AcousticsConfiguration GetAcousticsConfiguration(this InstrumentSelectionData selection)
    {
        if (selection?.InstrumentKey == null)
        {
            throw new InvalidOperationException("Instrument selection data and the Instrument key cannot be null!");
        }

        var acousticsConfiguration = new AcousticsConfiguration
        {
            AcousticOptions = selection.InstrumentKey.GetAcousticOptions(),
            AcousticsVerified = selection.AcousticsVerified
        };

        if (acousticsConfiguration.AcousticOptions == null)
        {
            throw new InvalidOperationException($"The instrument Properties are not properly defined");
        }

        return acousticsConfiguration;
    }

    /// <summary>
    /// Check if the Program labels are the same for both sides. If one side has no labels,
    /// return whether the other side has an empty label.
    /// </summary>
    /// <param name="selection">Sideable InstrumentSelectionData</param>
    /// <returns>
    /// If one side has no labels, true if the other side contains an empty label.
    /// Else returns a boolean value depending on whether the Program Labels are empty or different in both sides.
    /// </returns>
    public static bool AreProgramLabelsEmptyOrNotTheSame(this Sideable<InstrumentSelectionData> selection)
    {
        var leftLabels = selection.GetProgramLabels(StrictSide.Left).ToArray();
        var rightLabels = selection.GetProgramLabels(StrictSide.Right).ToArray();
        // With no labels on one side, only an empty label on the other side counts as a mismatch.
        if (!leftLabels.Any())
        {
            return rightLabels.Any(string.IsNullOrEmpty);
        }

        if (!rightLabels.Any())
        {
            return leftLabels.Any(string.IsNullOrEmpty);
        }

        // Zip stops at the shorter array, so extra labels on the longer side are never compared.
        return leftLabels.Zip(rightLabels, TrueIfNullLabelsOrNotTheSame).Contains(true);
    }

    public static bool IsGenerationOrLater(this InstrumentSelectionData instrumentSelectionData, Version version)
    {
        // A missing generation counts as version 1.0, so it fails any check above that version.
        return (instrumentSelectionData.GetGeneration() ?? new Version(1, 0)) >= version;
    }

    public static bool IsGenerationEarlierThan(this InstrumentSelectionData instrumentSelectionData, Version version)
    {
        // Unparseable generation strings throw from GetGeneration here as well.
        return !IsGenerationOrLater(instrumentSelectionData, version);
    }

    public static Version? GetGeneration(this InstrumentSelectionData instrumentSelectionData)
    {
        // Missing or empty strings return null so the null branch in callers applies;
        // malformed strings throw.
        if (string.IsNullOrEmpty(instrumentSelectionData.InstrumentGeneration))
        {
            return null;
        }

        return Version.TryParse(instrumentSelectionData.InstrumentGeneration, out var generation)
            ? generation 
            : throw new ArgumentException("The given generation could not be converted to a Version.");
    }

    /// <summary>
    /// Only programs listed in ProgramsWithRequiredLabels are compared; a null side, programs
    /// object or setup array yields no labels.
    /// </summary>
    private static IEnumerable<string> GetProgramLabels(this Sideable<InstrumentSelectionData> selection, StrictSide side) =>
        selection.Value(side)?.Programs?.ProgramSetups?.Where(setup => ProgramsWithRequiredLabels.Programs.Contains(setup.ProgramId)).Select(setup => setup.ProgramLabel) ??
        Array.Empty<string>();

    /// <summary>
    /// An empty left label is a mismatch even when the right one is empty too.
    /// </summary>
    private static bool TrueIfNullLabelsOrNotTheSame(string label1, string label2) =>
        string.IsNullOrEmpty(label1) || label1 != label2;
}
