/*
 * Registers the feedback manager as a singleton IPhoenixModule. It binds the generic
 * FeedbackManagerModule to FeedbackManagerGenieViewModel and forwards its dependencies to the base
 * unchanged.
 */
using System;
// using Galmeria.Phoenix.GenieViews.Reminders;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class FeedbackManagerGenieModule
        : FeedbackManagerModule<FeedbackManagerGenieViewModel>
    {
        [ImportingConstructor]
        public FeedbackManagerGenieModule(
            IModuleSupport moduleSupport,
            Lazy<IIsFeedbackAnalyzerMeasuringCondition> isFeedbackAnalyzerMeasuringCondition
        )
            : base(moduleSupport, isFeedbackAnalyzerMeasuringCondition)
        {
        }
    }
}
