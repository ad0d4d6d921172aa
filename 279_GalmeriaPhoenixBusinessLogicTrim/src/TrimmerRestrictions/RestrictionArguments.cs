/*
 * Bundles everything a restriction reads when it is evaluated: the models, instrument key,
 * selection, product registers, locator and possible values.
 */
using Syrora.MpConfig;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    public class RestrictionArguments
    {
        public IQueryVariabilityModel QueryVariabilityModel { get; set; }

        public IQueryHipcModel QueryHipcModel { get; set; }

        /// <summary>
        /// May be null. Several restrictions then fall back to the Left or Right selection's key.
        /// </summary>
        public HipcConfiguration HIKey { get; set; }

        public int ProgramCount { get; set; }

        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        public SystemProdRegs ProdRegs { get; set; }

        public TrimmerLocator Locator { get; set; }

        /// <summary>
        /// Enumerated with Count() by the possible-value restrictions.
        /// </summary>
        public IEnumerable<string> PossibleValues { get; set; }

        public IEnumerable<StrictSide> NonShadowCalculatedSides { get; set; }
    }
}
