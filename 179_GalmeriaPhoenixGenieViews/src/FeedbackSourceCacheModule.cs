/*
 * Publishes the common feedback source cache as a singleton under both the cache and module
 * interfaces. The constructor forwards its two dependencies to the base and adds no behavior.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(new Type[] { typeof(IFeedbackSourceCache), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class FeedbackSourceCacheModule : CommonFeedbackSourceCacheModule
    {
        [ImportingConstructor]
        public FeedbackSourceCacheModule(Lazy<IFeedbackLimitManager> feedbackLimitManager, IModuleSupport moduleSupport)
            : base(feedbackLimitManager, moduleSupport)
        { }
    }
}
