/*
 * Declares the measurement setup types for RECD and REUG. RecdMeasurementSetup wraps hierarchical
 * enum UI data in a per-side observable without adding members.
 */
using System;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    public class RecdMeasurementSetup : ObservableSideable<EnumHierarchicalUIData<RECDMeasurementSetup>>
    {

    }

    public class ReugMeasurementSetup : EnumHierarchicalUIData<REUGMeasurementSetup>
    {
        /// <summary>
        /// Passes the arguments through to the base class, with null in the fourth position and a
        /// resolver that returns null for every value.
        /// </summary>
        public ReugMeasurementSetup(Lazy<ISortingService> sortingService,
            Func<REUGMeasurementSetup, UIDataItem> newItemFunc, Func<REUGMeasurementSetup, bool> filter = null, Func<REUGMeasurementSetup, string> descriptionKeyResolver = null)
            : base(sortingService, newItemFunc, filter, null, descriptionKeyResolver, x => null)
        {
        }
    }
}
