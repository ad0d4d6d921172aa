/*
 * Builds the labelled fitting ranges that a graph shows for one instrument and earpiece. The
 * single public method reads the instrument's range data through a lazily resolved support object
 * and narrows it to the instrument's fitting level. It then narrows it again to the node that
 * holds the earpiece value, and turns the matching ranges into FittingRange entries tagged Base,
 * Alternative, Selected or Total. When nothing matches, it returns null rather than an empty
 * collection.
 */
namespace Galmeria.Phoenix.GenieViews.FittingRangesGraph
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	using Galmeria.Phoenix.Application.BusinessTierFacade;
	using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

	public class FittingRangesDataProvider
	{
		/// <summary>
		/// The support object is resolved on the first call to GetFittingRanges, not when the
		/// provider is built.
		/// </summary>
		private readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;

		public FittingRangesDataProvider(Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport)
		{
			this.instrumentSelectionSupport = instrumentSelectionSupport;
		}

		/// <summary>
        /// Gets fitting ranges for the specific instrument
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="earpiece">Earpiece</param>
        public IEnumerable<FittingRange> GetFittingRanges(BusinessLogic.InstrumentSelectionManager.InstrumentKey instrument, BusinessLogic.AcousticsManager.AcousticOption earpiece)
		{
            // If either argument is null, the lookup is skipped and the method falls through to
            // return null.
            if (instrument != null && earpiece != null)
            {
                // Filter all FittingRanges with type Target
                var targetData = instrumentSelectionSupport.Value.GetFittingRanges(instrument.InstrumentId)?.FirstOrDefault(data => data.Type == FittingRangeType.AC /* Target */);

                // Filter FittingRange that has current fitting level value
                var fittingLevel = instrument.InstrumentId.FittingLevel();
                // Each null-conditional step lets missing range data or a missing level end in
                // null instead of throwing.
                var following = targetData?.FittingLevels.FirstOrDefault(node => node.Values.Contains(fittingLevel));

                // Filter earpiece FittingRange that has current earpiece value
                var earpieceValue = earpiece.Value;
                // fr is the node for the chosen earpiece. If no node holds that value, the method
                // returns null even when other earpiece ranges exist.
                var fr = following?.Earpieces.FirstOrDefault(node => node.Values.Contains(earpieceValue));

                if (fr != null)
                {
                    // Entries are added in a fixed order: Base, Alternative, Selected, then Total.
                    // Each entry carries the current fitting level.
                    var fittingRanges = new Collection<FittingRange>();

                    // Wax guard and standard dome ranges
                    var targetBase = following
                        .Earpieces.Where(node => node.Values.All(
                            e => !InstrumentFeatures.IsOpenDome(e))).Select(node => node.FittingRange).ToList();
                    // A node counts as Base only when none of its values is an open dome. A node
                    // that mixes open domes with other earpieces goes to Alternative instead.
                    if (targetBase.Any())
                    {
                        targetBase.ForEach(fittingRange =>
                        {
                            fittingRanges.Add(new FittingRange("Base",
                                                               fittingRange.LowerLimit,
                                                               fittingRange.UpperLimit,
                                                               fittingLevel));
                        });
                    }

                    // Open dome ranges
                    var targetAlt = following
                        .Earpieces.Where(node => node.Values.Any(InstrumentFeatures.IsOpenDome)).Select(node => node.FittingRange)
                        .ToList();
                    // A node qualifies here when any of its values is an open dome. This test is
                    // the exact complement of the Base test, so each node of the level lands in
                    // exactly one of the two groups.
                    if (targetAlt.Any())
                    {
                        targetAlt.ForEach(fittingRange =>
                        {
                            fittingRanges.Add(new FittingRange("Alternative",
                                                               fittingRange.LowerLimit,
                                                               fittingRange.UpperLimit,
                                                               fittingLevel));
                        });
                    }

                    // A custom earpiece gets no Selected entry, even though its node fr was found.
                    if (!InstrumentFeatures.IsCustomEarpiece(earpieceValue))
                    {
                        var fittingRangeObj = fr?.FittingRange;
                        if (fittingRangeObj != null)
                        {
                            fittingRanges.Add(new FittingRange("Selected", fittingRangeObj.LowerLimit, fittingRangeObj.UpperLimit, fittingLevel));
                        }
                    }

                    // Total fitting range
                    var targetTotal = targetData.FittingLevels.SelectMany(node => node.Earpieces).Select(node => node.FittingRange).ToList();
                    // Total takes the range of every earpiece node across all fitting levels, not
                    // only the current one, yet each entry is tagged with the current level.
                    // targetData cannot be null here because fr was reached through it.
                    if (targetTotal.Any())
                    {
                        targetTotal.ForEach(fittingRange =>
                        {
                            fittingRanges.Add(new FittingRange("Total",
                                                               fittingRange.LowerLimit,
                                                               fittingRange.UpperLimit,
                                                               fittingLevel));
                        });
                    }

                    return fittingRanges;
                }
            }

            return null;
		}
	}
}
