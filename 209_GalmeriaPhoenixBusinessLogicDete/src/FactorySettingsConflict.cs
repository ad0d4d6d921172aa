/*
 * Reports factory settings when the detected instrument's fitting state is "New", and then stops
 * all later checks. For a custom-configured instrument whose physical side differs from the side
 * being connected, FactorySettingsWhenDoingCustomFitting is reported first, then FactorySettings.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    class FactorySettingsConflict : IDetectionConflict
    {
        private readonly PhoenixCompleteInstrument? phoenixInstrument;
        private readonly StrictSide side;

        public FactorySettingsConflict(PhoenixCompleteInstrument? phoenixInstrument, StrictSide side)
        {
            this.phoenixInstrument = phoenixInstrument;
            this.side = side;
        }

        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            var conflicts = new List<ConnectConflictType>();

            if (IsFactorySettings())
            {
                // The instrument cannot be null here, because IsFactorySettings returns true only
                // for an instrument that exists.
                if (phoenixInstrument.HipcConfiguration.IsCustom() && phoenixInstrument.HipcConfiguration.TryGetPhysicalSide() != side)
                {
                    conflicts.Add(ConnectConflictType.FactorySettingsWhenDoingCustomFitting);
                }

                conflicts.Add(ConnectConflictType.FactorySettings);

                conflictsFound = conflicts;
                return true;
            }

            // With no conflict, an empty array is returned instead of the conflict types.
            conflictsFound = Array.Empty<ConnectConflictType>();
            return false;
        }

        public bool ShouldProceed => false;

        /// <summary>
        /// The string comparison is ordinal and case-sensitive, so only exactly "New" counts. A
        /// missing instrument is never in factory settings.
        /// </summary>
        private bool IsFactorySettings()
        {
            var bo = false;
            if (phoenixInstrument == null)
            {
                return bo;
            }

            if (phoenixInstrument.FittingState == "New")
            {
                bo = true;
            }

            return bo;
        }
    }
}
