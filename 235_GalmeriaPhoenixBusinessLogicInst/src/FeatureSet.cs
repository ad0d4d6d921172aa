using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
// using DS = Syrora.AudiologyService.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// The feature set consists of all available features to select from: set of all fixed and selectable capabilities besides styles, fitting lines and battery size.
    /// </summary>
    public class FeatureSet
    {
        /// <summary>
        /// All available styles.
        /// </summary>
        public SortedSet<string> Styles { get; set; }
        /// <summary>
        /// All available battery sizes.
        /// </summary>
        public SortedSet<string> BatterySizes { get; set; }
        /// <summary>
        /// All available fitting lines.
        /// </summary>
        public SortedSet<string> FittingLevels { get; set; }
        /// <summary>
        /// All capabilities that can be set on the instrument.
        /// </summary>
        public SortedSet<string> SelectableCapabilities { get; set; }
        /// <summary>
        /// All capabilities that can't be changed on the instrument.
        /// </summary>
        public SortedSet<string> FixedCapabilities { get; set; }

        /// <summary>
        /// Constructor for an instance of FeatureSet.
        /// </summary>
        public FeatureSet()
        {
            Styles = new SortedSet<string>();
            BatterySizes = new SortedSet<string>();
            FittingLevels = new SortedSet<string>();
            SelectableCapabilities = new SortedSet<string>();
            FixedCapabilities = new SortedSet<string>();
        }

        /// <summary>
        /// Adds all capabilities from an instrument.
        /// </summary>
        /// <param name="instrument">The instance type <see cref="InstrumentKey" />.
        /// If it's null it is being ignored and the existing instances will be reused.</param>
        /// <param name="filter">The instrument filter used as input when determining if an instrument key is valid now.</param>
        /// <param name="stylesOverviewFilter">The filter level to be used with the styles overview.</param>
        /// <param name="fittingLevelsOverviewFilter">The filter level to be used with the fitting levels overview.</param>
        public void Populate(InstrumentKey instrument, InstrumentFilter filter,
            InstrumentFilter stylesOverviewFilter,
            InstrumentFilter fittingLevelsOverviewFilter)
        {
            // A null instrument leaves all five sets exactly as they were, so callers can feed
            // keys from a sparse list without checking them first.
            if (instrument == null)
            {
                return;
            }

            var instrumentId = instrument.InstrumentId;

            // We only want to add unique items
            if (!StyleAlreadyExistInFeatureSet(instrumentId.Style()) && Utils.IsInstrumentKeyMatching(instrument, stylesOverviewFilter))
            {
                Styles.Add(instrumentId.Style());
            }

            // Battery sizes are added for every instrument with no filter check, unlike styles,
            // fitting levels and capabilities.
            BatterySizes.Add(instrumentId.BatterySize());

            // Each overview filter gates only its own set, so an instrument can add a fitting
            // level while its style is filtered out, or the reverse.
            if (!FittingLevelAlreadyExistInFeatureSet(instrumentId.FittingLevel()) && Utils.IsInstrumentKeyMatching(instrument, fittingLevelsOverviewFilter))
            {
                FittingLevels.Add(instrumentId.FittingLevel());
            }

            string[] capabilities = Utils.GetCapabilitiesForFeatureSelection(instrumentId);
            // The skip fires only when every capability of the instrument is already fixed; one
            // new capability sends the whole array through the loop, and adding the old ones again
            // changes nothing in a set.
            if (!CapabilitiesAlreadyExistInFeatureSet(capabilities) && Utils.IsInstrumentKeyMatching(instrument, filter)) // Due to performance we check as early as possible, if the capability already exists or not
            {
                foreach (var capability in capabilities)
                {
                    // A capability already listed as selectable is never also recorded as fixed.
                    // Nothing here adds to SelectableCapabilities, so that set is filled from
                    // outside Populate.
                    if (!SelectableCapabilities.Contains(capability))
                    {
                        FixedCapabilities.Add(capability);
                    }
                }
            }
        }

        private bool StyleAlreadyExistInFeatureSet(string style)
        {
            return Styles.Contains(style);
        }


        private bool FittingLevelAlreadyExistInFeatureSet(string fittingLevel)
        {
            return FittingLevels.Contains(fittingLevel);
        }

        private bool CapabilitiesAlreadyExistInFeatureSet(string[] capabilities)
        {
            // Returns true for an empty array, so an instrument with no capabilities skips the
            // filter check altogether.
            return capabilities.All(capability => FixedCapabilities.Contains(capability));
        }
    }
}
