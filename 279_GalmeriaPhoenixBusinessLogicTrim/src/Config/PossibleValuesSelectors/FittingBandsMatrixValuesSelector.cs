/*
 * Chooses the matrix set from the instrument's FVM.FittingBands variant and returns band arrays
 * that are built lazily by the MatrixValuesSelectorBase helpers. Unlike DefaultValuesSelector, the
 * factories call the helpers without checking configuration keys, and they also fill the filtered
 * model crossover frequencies. A bad key or an unlisted set id therefore throws on the first read
 * of the matching property, not during selection.
 */
using System;
using System.Linq;

using Galmeria.Phoenix;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngineInterface;

using Syrora.MpConfig;

using UsMatrixSet = Galmeria.Phoenix.BusinessLogic.TrimmerEngine.PossibleMatrixSet;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleMatrixValuesSelector), IsSingleton = true)]
    // ReSharper disable once ClassNeverInstantiated.Local
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Local
    internal class FittingBandsMatrixValuesSelector(IQueryVariabilityModel fvmModel, IQueryConstantsModel constantsModel)
        : MatrixValuesSelectorBase(fvmModel, constantsModel), IPossibleMatrixValuesSelector
    {
        /// <summary>
        /// Name and GetValues are virtual, so a subclass can replace the set choice or the returned
        /// arrays.
        /// </summary>
        public virtual string Name => nameof(FittingBandsMatrixValuesSelector);

        /// <summary>
        /// The variant name is compared with the set ids. When none matches, Single needs exactly
        /// one set with DefaultMatrixSetId and throws otherwise. SingleOrDefault also throws when
        /// several sets share the variant name.
        /// </summary>
        public virtual IMatrixTrimmerPossibleValues GetValues(MatrixTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            // Select the name in config I want to use
            var bandsName = FvmModel.GetVariant(arguments.Instrument.ToHearingDeviceConfiguration(), "FVM.FittingBands");

            // If we can't find the selected set in the configuration or there is no selected value, we find the default set.
            var set = config.MatrixSets.SingleOrDefault(item => item.Id.Equals(bandsName))
                   ?? config.MatrixSets.Single(item => item.Id.Equals(config.DefaultMatrixSetId));
            
            // The chosen set's id later picks the cutoff written into the last crossover
            // frequency, so it must be one of the ids that GetCutoffFrequency lists.
            return new MatrixTrimmerPossibleValues
                { 
                    frequencies = new (() => GetDisplayedFrequencies(set, arguments.Instrument)),
                    crossoverFrequencies = new (() => GetDisplayedCrossoverFrequencies(set, arguments.Instrument)),
                    levels = new (() => GetDisplayedLevels(set, arguments.Instrument)),
                    BandCollapsingIndexes = set.BandCollapsingIndexes,
                    RemovedBandIndexes = set.RemovedBandIndexes,
                    maxLimit = new (() =>
                              {
                                  set.LimitsCheck(ConstantsModel, arguments.Instrument);
                                  return Clone(set.MaxLimit);
                              }),
                    minLimit = new (() =>
                              {
                                  set.LimitsCheck(ConstantsModel, arguments.Instrument);
                                  return Clone(set.MinLimit);
                              }),
                    modelFrequencies = new (() => GetModelFrequencies(set, arguments.Instrument)),
                    kneePoints = new (() => GetModelKneePoints(set, arguments.Instrument)),
                    filteredModelCrossoverFrequencies = new(() => GetFilteredModelCrossoverFrequencies(arguments.Instrument, set)),
                    MinDelta = set.MinDelta
                };
        }
    }
}
