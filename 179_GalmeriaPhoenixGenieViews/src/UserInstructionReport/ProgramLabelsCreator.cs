using System;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// A class that is responsible for creating the user instruction text for a selected instrument program slot.
/// </summary>
public class ProgramLabelsCreator
{
    private readonly string fittingSessionId;
    private readonly string locale;
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;
    private readonly Lazy<IProgramInfoProvider> programInfoProvider;

    /// <summary>
    /// The session id and locale are fixed per instance, so one creator serves one fitting session
    /// in one language.
    /// </summary>
    public ProgramLabelsCreator(
        string fittingSessionId,
        string locale,
        Lazy<ITinnitusSupport> tinnitusSupport,
        Lazy<IProgramInfoProvider> programInfoProvider)
    {
        this.fittingSessionId = fittingSessionId;
        this.locale = locale;
        this.tinnitusSupport = tinnitusSupport;
        this.programInfoProvider = programInfoProvider;
    }

    /// <summary>
    /// Gets the label of the program of a given instrument program.
    /// </summary>
    /// <param name="instrumentProgram">A program configuration.</param>
    /// <param name="slotDescription">A slot description.</param>
    /// <param name="indicateMutedTinnitus">
    /// Determines if the muted tinnitus indication should be included in the produced label. This does not populate
    /// <paramref name="mutedTinnitusLabelUsed"/>.
    /// </param>
    /// <param name="mutedTinnitusLabelUsed">Output parameter indicating the muted tinnitus indication is used.</param>
    /// <returns>The program label of the program.</returns>
    public string GetProgramLabel(
        SlotConfiguration instrumentProgram,
        SlotDescription slotDescription,
        bool indicateMutedTinnitus,
        out bool mutedTinnitusLabelUsed)
    {
        // Set before any return so callers always get a defined value, including when no slot is
        // given.
        mutedTinnitusLabelUsed = false;

        // Without a slot there is no index to label, so an empty label is returned rather than
        // throwing.
        if (slotDescription == null)
        {
            return string.Empty;
        }

        var slotIndex = slotDescription.SlotId;
        // Shadow programs take their name from the program info provider; otherwise the slot's own
        // label is used, with null becoming empty.
        var programDescription = instrumentProgram?.ProgramValue?.IsShadow == true
            ? programInfoProvider.Value.GetProgramDisplayString(instrumentProgram.ProgramValue, instrumentProgram.RationaleValue, false, locale)
            : slotDescription.Label ?? string.Empty;

        // When tinnitus is on for this slot, the tinnitus label replaces any program name found
        // above.
        if (tinnitusSupport.Value.IsTinnitusOn(this.fittingSessionId, slotIndex))
        {
            programDescription = "String.UserInstructionReport.ProgramChange.Tinnitus.Label".GetString(this.locale);
            // Checked only when the caller asks for it, so the out flag stays false whenever the
            // indication is off.
            if (indicateMutedTinnitus && tinnitusSupport.Value.IsMicrophoneMuted(this.fittingSessionId, slotIndex))
            {
                var format = "String.UserInstructionReport.ProgramChange.MutedTinnitus.Format(Label)".GetString(this.locale);
                // Formatting uses the current culture while the text comes from the report locale.
                programDescription = string.Format(CultureInfo.CurrentCulture, format, programDescription);
                mutedTinnitusLabelUsed = true;
            }
        }

        // The final label combines the slot display name as argument 0 and the program description
        // as argument 1.
        var labelFormat = "String.UserInstructionReport.ProgramInformation.Format(Index.ProgramName)".GetString(this.locale);
        var programName = programInfoProvider.Value.GetProgramSlotDisplayString(slotIndex, this.locale);
        var label = string.Format(CultureInfo.CurrentCulture, labelFormat, programName, programDescription);
        return label;
    }
}
