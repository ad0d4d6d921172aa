/*
 * A singleton UI condition named "IsFeedbackAnalyzerMeasuring". Registration, Enable and Disable
 * all come from UIConditionContainerBase, and the condition starts out evaluating to false.
 */
namespace Galmeria.Phoenix.GenieViews.UIConditions
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IIsFeedbackAnalyzerMeasuringCondition), IsSingleton = true)]
    public class IsFeedbackAnalyzerMeasuringCondition : UIConditionContainerBase, IIsFeedbackAnalyzerMeasuringCondition
    {
        [ImportingConstructor]
        public IsFeedbackAnalyzerMeasuringCondition(Lazy<IConditionCatalog> conditionCatalog, IEventAggregator eventAggregator)
            : base("IsFeedbackAnalyzerMeasuring", conditionCatalog, eventAggregator)
        {
        }
    }
}
