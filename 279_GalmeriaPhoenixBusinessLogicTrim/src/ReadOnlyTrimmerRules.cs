/*
 * Decides whether a trimmer is read-only. The trimmer's own flag wins first; otherwise
 * AffectedTemplates rules decide, split by locator kind. Rules without a template list serve
 * hi-general locators, and rules with one serve program-slot locators.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

using Galmeria.Phoenix;

[DataContract]
public class ReadOnlyTrimmerRules
{
    [DataMember]
    [XmlArrayItem(IsNullable = true, ElementName = "AffectedTemplates")]
    public AffectedTemplates[]? AffectedTemplates { get; set; }

    public bool IsReadOnly(TrimmerLocator trimmerLocator, TrimmerDefinition trimmerDefinition)
    {
        if (trimmerDefinition == null)
        {
            throw new ArgumentException("Trimmer definition is not provided.");
        }

        if (trimmerDefinition.Trimmer.IsReadOnly)
        {
            return true;
        }

        if (this.AffectedTemplates is null || !this.AffectedTemplates.Any())
        {
            return false;
        }

        if (trimmerLocator.IsHiGeneral())
        {
            // For a hi-general locator only rules without templates count, and matching any one of
            // them makes it read-only.
            var affectedTemplateRules = this.AffectedTemplates
                .Where(e => e.ProgramTemplateList is null || !e.ProgramTemplateList.Any())
                .ToArray();
            if (!affectedTemplateRules.Any())
            {
                return false;
            }

            return affectedTemplateRules.Any(e => e.IsTrimmerMatch(trimmerLocator));
        }
        else if (trimmerLocator.ProgramSlot.HasValue)
        {
            // Uses the definition's own side when set; otherwise every strict side of the
            // selection data is checked.
            var usedSides = trimmerDefinition.Side.HasValue
                ? new[] { trimmerDefinition.Side.Value }
                : trimmerDefinition.InstrumentSelectionData!.StrictSides().ToArray();

            var areReadOnly = new Sideable<bool>();

            foreach (var side in usedSides)
            {
                var programId = trimmerLocator.ProgramSlot.Value.ProgramSlotToProgramId();
                var program = trimmerDefinition.InstrumentSelectionData.Value(side).Programs[programId];
                // A side with no program in this slot is never marked read-only.
                if (program is not null)
                {
                    if (this.AffectedTemplates.Where(e => e.ProgramTemplateList is not null
                        && e.ProgramTemplateList.Any()
                        && e.IsTemplateMatch(program.ProgramTemplate!)).Any(e => e.IsTrimmerMatch(trimmerLocator)))
                    {
                        areReadOnly.Assign(side, true);
                    }
                }
            }

            // Every used side must be read-only: left matching and right not gives false. An empty
            // side list gives true from All.
            return usedSides.All(side => areReadOnly.Value(side));
        }
        else
        {
            // Locators that are neither hi-general nor slot-bound are never read-only by rule.
            return false;
        }
    }
}
