/*
 * Specializes FeedbackIndicatorModule by overriding SuggestClosedVent to always return true.
 * Everything else is inherited, and the constructor passes its module support straight to the
 * base.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FeedbackIndicator
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FeedbackIndicatorGenieModule : FeedbackIndicatorModule
    {
        protected override bool SuggestClosedVent => true;

        [ImportingConstructor]
        public FeedbackIndicatorGenieModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
        {
        }
    }
}
