/*
 * Describes one linking state. Base and affected program names are parsed on first use into
 * ProgramSlot values, and optional AffectedTemplates rules narrow which affected slots a trimmer
 * change reaches.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

using Galmeria.Phoenix.BusinessLogic;

[DataContract]
public class ProgramLinkingState
{
    private object lockObject = new object();
    private List<ProgramSlot>? baseProgramSlots;
    private List<ProgramSlot>? affectedProgramSlots;

    [DataMember]
    [XmlArrayItem(IsNullable = false)]
    public string[]? BasePrograms { get; set; }

    [DataMember]
    [XmlArrayItem(IsNullable = false)]
    public string[]? AffectedPrograms { get; set; }

    [DataMember]
    [XmlArrayItem(IsNullable = true, ElementName = "AffectedTemplates")]
    public AffectedTemplates[]? AffectedTemplates { get; set; }

    [DataMember]
    [XmlAttribute]
    public string? State { get; set; }

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
        // Data contract deserialization does not run field initializers, so the lock is recreated
        // here before either slot property can use it.
        this.lockObject = new object();
    }

    public IEnumerable<ProgramSlot> BaseProgramSlots
    {
        get
        {
            lock (this.lockObject)
            {
                if (this.baseProgramSlots is null)
                {
                    this.baseProgramSlots = new List<ProgramSlot>();
                    // Enum.Parse is case-sensitive and throws on a name that is not a ProgramSlot
                    // member. The list is cached, so later changes to BasePrograms are not seen.
                    var result = this.BasePrograms!.Select(item => (ProgramSlot)Enum.Parse(typeof(ProgramSlot), item));
                    this.baseProgramSlots.AddRange(result);
                }

                return this.baseProgramSlots;
            }
        }
    }

    public IEnumerable<ProgramSlot> AffectedProgramSlots
    {
        get
        {
            lock (this.lockObject)
            {
                if (this.affectedProgramSlots is null)
                {
                    // Shares the lock with BaseProgramSlots and caches the parsed list in the same
                    // way.
                    this.affectedProgramSlots = new List<ProgramSlot>();
                    var result = this.AffectedPrograms!.Select(item => (ProgramSlot)Enum.Parse(typeof(ProgramSlot), item));
                    this.affectedProgramSlots.AddRange(result);
                }

                return this.affectedProgramSlots;
            }
        }
    }

    /// <summary>
    /// Get affected programs from the <see cref="TrimmerLocator"/> and <see cref="InstrumentSelectionData"/>.
    /// </summary>
    /// <param name="trimmerLocator">Locator of the trimmer.</param>
    /// <param name="selectionData">Instrument selection.</param>
    /// <returns>Affected program slots.</returns>
    public IEnumerable<ProgramSlot> GetAffectedPrograms(TrimmerLocator trimmerLocator, InstrumentSelectionData selectionData)
    {
        if (selectionData == null)
        {
            throw new ArgumentException("Selection data is not provided.");
        }

        if (!trimmerLocator.ProgramSlot.HasValue)
        {
            // A locator with no program slot affects no programs at all.
            return Array.Empty<ProgramSlot>();
        }

        if (this.AffectedTemplates is null || !this.AffectedTemplates.Any())
        {
            // Without template rules, every affected slot is returned whatever the trimmer.
            return this.AffectedProgramSlots;
        }

        var result = new List<ProgramSlot>();

        // Find matching affectedTemplates in linkingState - if any.
        var linkStateAffectedTemplates = this.AffectedTemplates.Where(ttt =>
            ttt.IsTrimmerMatch(trimmerLocator));

        // The Where is deferred, so IsTrimmerMatch is run again on each Any call. If no rule
        // matches the trimmer, the empty result is returned.
        if (linkStateAffectedTemplates.Any())
        {
            // Check affected templates for each program.
            foreach (var e in this.AffectedProgramSlots)
            {
                // Find the program existing to the current possibleProgSlot.
                var program = selectionData.Programs[e.ProgramSlotToProgramId()];

                // Inside the lambda, e is a rule, not the slot. A rule with an empty
                // ProgramTemplateList matches any template, and a slot with no program is skipped.
                if (program is not null
                    && linkStateAffectedTemplates.Any(e => e.IsTemplateMatch(program.ProgramTemplate!)))
                {
                    // Add this program slot since this possibleProgSlot use the modified template.
                    result.Add(e);
                }
            }
        }

        // Slots keep the order of AffectedPrograms.
        return result.ToArray();
    }
}
