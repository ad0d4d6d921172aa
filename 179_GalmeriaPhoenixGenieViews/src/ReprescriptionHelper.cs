/*
 * Non-singleton export of ReprescriptionHelperBase, so each resolution creates a new instance. Its
 * override returns new represcription options that carry only the tinnitus, frequency-lowering and
 * IncludeBC flags from the supplied options, each false when options is null. The Factory delegate
 * lets callers create a helper for a given allow list.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.ReprescribeManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(ReprescriptionHelper), IsSingleton = false)]
    public sealed class ReprescriptionHelper : ReprescriptionHelperBase
    {
        [ImportingConstructor]
        public ReprescriptionHelper(
            ReprescriptionCause[] allowList,
            Lazy<IReprescribeManager> represcribeManager,
            Lazy<IFeedbackLimitManager> feedbackLimitManager,
            Lazy<ISelectionSupport> selectionSupport) : base(allowList, represcribeManager, feedbackLimitManager, selectionSupport)
        {
        }

        protected override ReprescriptionOptions GetReprescriptionOptions(string sessionId, bool includeBc, ReprescriptionOptions options)
        {
            // A new object is built, so the caller's options are never modified.
            return new ReprescriptionOptions()
            {
                // It was determined that represcribing gain is not needed for any feedback limit cause.
                ReprescribeTinnitus = options?.ReprescribeTinnitus ?? false,
                ReprescribeFrequencyLowering = options?.ReprescribeFrequencyLowering ?? false,
                IncludeBC = options?.IncludeBC ?? false
            };
        }

        /// <summary>
        /// Declared with new to hide the base's Factory member. It takes just the allow list, which
        /// is the constructor's first parameter.
        /// </summary>
        [ImportingFactory]
        public new delegate ReprescriptionHelper Factory(ReprescriptionCause[] allowList);
    }
}
