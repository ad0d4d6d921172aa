/*
 * Builds the default possible values for range, string and matrix trimmer configs, each by picking
 * one values set out of the config by its id. Range configs expand a start and end pair into every
 * integer between them. String configs return the stored values unchanged. Matrix configs return
 * an object whose arrays are Lazy factories, and each factory either asks the constants model
 * through the MatrixValuesSelectorBase helpers or falls back to the values stored in the set. The
 * factories capture the chosen set and the call's arguments, so no computed result is kept on this
 * singleton.
 */
using System.Linq;

using Galmeria.Phoenix;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngineInterface;

using Syrora.MpConfig;

using UsRange = Galmeria.Phoenix.BusinessLogic.TrimmerEngine.PossibleRangeSet;
using UsValues = Galmeria.Phoenix.BusinessLogic.TrimmerEngine.PossibleValuesSet;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors
{
    [Export(typeof(IPossibleStringValuesSelector), typeof(IPossibleMatrixValuesSelector), typeof(IPossibleRangeValuesSelector), IsSingleton = true)]
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DefaultValuesSelector(IQueryVariabilityModel fvmModel, IQueryConstantsModel constantsModel)
        : MatrixValuesSelectorBase(fvmModel, constantsModel),
          IPossibleMatrixValuesSelector,
          IPossibleStringValuesSelector,
          IPossibleRangeValuesSelector
    {
        public string Name => nameof(DefaultValuesSelector);

        public IRangeTrimmerPossibleValues GetValues(RangeTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            // Single throws when no set carries the default range id, or when several do, so a
            // malformed config fails here instead of yielding an empty range.
            var values = config.ValuesSet.Single(item => item.Id.Equals(config.DefaultRangeValuesSetId));

            var startValue = values.StartValue;
            var endValue = values.EndValue;
            // Equal start and end values are allowed and give a single value; only a reversed pair
            // is rejected.
            if (startValue > endValue)
            {
                throw new System.ArgumentOutOfRangeException($"{config.ConfigName} trimmer config has incorrect range values {startValue} > {endValue}");
            }

            // The count includes both ends: StartValue 3 and EndValue 6 give 6 - 3 + 1 = 4 values,
            // namely 3, 4, 5, 6.
            return new RangeTrimmerPossibleValues { PossibleValues = Enumerable.Range(startValue, endValue - startValue + 1).ToArray() };
        }

        public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            // Single makes sure there's a value of DefaultSetId and that there's only one, if not an exception will be thrown, because it's a bad input
            return new StringTrimmerPossibleValues
                {
                    PossibleValues = config.ValuesSet.Single(item => item.Id.Equals(config.DefaultStringValuesSetId)).Values
                };
        }

        public IMatrixTrimmerPossibleValues GetValues(MatrixTrimmerConfig config, PossibleValuesSelectorArguments arguments)
        {
            // If we can't find the selected set in the configuration or there is no selected value, we find the default set.
            // There should be exactly one set in any configuration that doesn't specify one then.
            // If not Single will throw an exception because it's a bad input
            var set = config.MatrixSets.SingleOrDefault(item => item.Id.Equals(config.DefaultMatrixSetId))
                   ?? config.MatrixSets.Single();

            // SingleOrDefault also throws when several sets share the default id. Only
            // BandCollapsingIndexes, RemovedBandIndexes and MinDelta are assigned at once; every
            // other member is computed on the first read of its property.
            // filteredModelCrossoverFrequencies stays null, so its property reads as an empty
            // array.
            return new MatrixTrimmerPossibleValues
                {
                    frequencies = new (() =>
                                 {
                                     // The model path is taken only when a key list exists and
                                     // every key is non-empty. Otherwise the stored Values are
                                     // returned, and they may be null; callers then see null,
                                     // because the property getter only replaces a null Lazy with
                                     // an empty array.
                                     if (set.Frequencies?.ConfigurationKey is { } keys)
                                     {
                                         if (keys.All(key => !string.IsNullOrEmpty(key)))
                                         {
                                             return GetDisplayedFrequencies(set, arguments.Instrument);
                                         }
                                     }

                                     return set.Frequencies?.Values;
                                 }),
                    crossoverFrequencies = new (() =>
                                          {
                                              // The key rule is the same as for frequencies. When
                                              // the set has no stored crossover values, the model
                                              // path drops removed bands and writes the set's
                                              // cutoff into the last entry.
                                              if (set.CrossoverFrequencies?.ConfigurationKey is { } keys)
                                              {
                                                  if (keys.All(key => !string.IsNullOrEmpty(key)))
                                                  {
                                                      return GetDisplayedCrossoverFrequencies(set, arguments.Instrument);
                                                  }
                                              }

                                              return set.CrossoverFrequencies?.Values;
                                          }),
                    levels = new (() =>
                          {
                              // Levels use the knee-point keys. The model path averages each
                              // knee-point row and keeps the rows listed in Levels.Index.
                              if (set.Levels?.ConfigurationKey is { } keys)
                              {
                                  if (keys.All(key => !string.IsNullOrEmpty(key)))
                                  {
                                      return GetDisplayedLevels(set, arguments.Instrument);
                                  }
                              }

                              return set.Levels?.Values;
                          }),
                    modelFrequencies = new (() =>
                                      {
                                          // Uses the Frequencies key check, but falls back to an
                                          // empty array rather than to the stored values.
                                          if (set.Frequencies?.ConfigurationKey is { } keys)
                                          {
                                              if (keys.All(key => !string.IsNullOrEmpty(key)))
                                              {
                                                  return GetModelFrequencies(set, arguments.Instrument);
                                              }
                                          }

                                          // Fallback to an empty array
                                          return [];
                                      }),
                    BandCollapsingIndexes = set.BandCollapsingIndexes,
                    RemovedBandIndexes = set.RemovedBandIndexes,
                    kneePoints = new (() =>
                                {
                                    if (set.Levels?.ConfigurationKey is { } keys)
                                    {
                                        if (keys.All(key => !string.IsNullOrEmpty(key)))
                                        {
                                            return GetModelKneePoints(set, arguments.Instrument);
                                        }
                                    }

                                    // Fallback to an empty array
                                    return [];
                                }),
                    maxLimit = new (() =>
                              {
                                  // LimitsCheck runs inside the factory, so it happens on the
                                  // first read of MaxLimit and again on the first read of
                                  // MinLimit. If it throws, the Lazy caches the exception and
                                  // rethrows it on every later read.
                                  set.LimitsCheck(ConstantsModel, arguments.Instrument);
                                  return Clone(set.MaxLimit);
                              }),
                    minLimit = new (() =>
                              {
                                  set.LimitsCheck(ConstantsModel, arguments.Instrument);
                                  return Clone(set.MinLimit);
                              }),
                    MinDelta = set.MinDelta
                };
        }
    }
}
