/*
 * Declares a UI condition named "HcpFamilySelected" whose logic lives entirely in
 * UIConditionContainerBase, which receives the name, the lazily resolved condition catalog and the
 * event aggregator.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts.UIConditions;

namespace Galmeria.Phoenix.GenieViews.UIConditions
{
    /// <summary>
    /// Exported under the interface with IsSingleton set.
    /// </summary>
    [Export(typeof(IHcpFamilySelectedCondition), IsSingleton = true)]
	public class HcpFamilySelectedCondition : UIConditionContainerBase, IHcpFamilySelectedCondition
    {
        [ImportingConstructor]
        public HcpFamilySelectedCondition( System.Lazy<IConditionCatalog> conditionCatalog, IEventAggregator eventAggregator )
            : base("HcpFamilySelected", conditionCatalog, eventAggregator)
        {
        }
    }
}
