/*
 * Pairs a filtered family overview with a default instrument summary for each side. Clone copies
 * the overview and builds a new Sideable that clones each side's summary. A null overview,
 * Sideable or side stays null in the copy.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class FilterResult
    {
        [DataMember]
        public FamilyOverview FilteredOverview { get; set; }

        [DataMember]
        public Sideable<InstrumentSummary> DefaultInstruments { get; set; }

        public FilterResult Clone()
        {
            var clone = (FilterResult)MemberwiseClone();

            clone.FilteredOverview = FilteredOverview?.Clone();
            clone.DefaultInstruments = DefaultInstruments == null ? null : new Sideable<InstrumentSummary>
            {
                Left = DefaultInstruments.Left?.Clone(),
                Right = DefaultInstruments.Right?.Clone()
            };

            return clone;
        }
    }
}
