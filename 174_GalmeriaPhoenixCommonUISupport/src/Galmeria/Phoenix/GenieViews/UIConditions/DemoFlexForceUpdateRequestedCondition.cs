/*
 * A singleton UI condition named "DemoFlexForceUpdateRequested". Registration, Enable and Disable
 * all come from UIConditionContainerBase, and the condition starts out evaluating to false.
 */
namespace Galmeria.Phoenix.GenieViews.UIConditions
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IDemoFlexForceUpdateRequestedCondition), IsSingleton = true)]
    public class DemoFlexForceUpdateRequestedCondition : UIConditionContainerBase, IDemoFlexForceUpdateRequestedCondition
    {
        [ImportingConstructor]
        public DemoFlexForceUpdateRequestedCondition(Lazy<IConditionCatalog> conditionCatalog, IEventAggregator eventAggregator)
            : base("DemoFlexForceUpdateRequested", conditionCatalog, eventAggregator)
        {
        }
    }
}
