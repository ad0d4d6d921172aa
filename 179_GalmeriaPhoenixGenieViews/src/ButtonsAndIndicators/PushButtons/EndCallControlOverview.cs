namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    using System;
    using System.Collections.Generic;

    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.Composition;
    using Support = Galmeria.Phoenix.CommonUI.Support;

    /// <summary>
    /// The end call control overview.
    /// </summary>
    [Export(new[] { typeof(EndCallControlOverview) }, IsSingleton = false)]
    public class EndCallControlOverview : LocalControlsOverview
    {
        /// <summary>
        /// The behavior.
        /// </summary>
        public override Support.LocalControls.LocalControlBehavior Behavior => Support.LocalControls.LocalControlBehavior.EndCall;

        /// <summary>
        /// The trimmer name.
        /// </summary>
        protected override string TrimmerName => "CallControlOnOff";

        /// <summary>
        /// The binaural trimmer name.
        /// </summary>
        protected override string BinauralTrimmerName => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="EndCallControlOverview"/> class.
        /// </summary>
        /// <param name="stringResolver">
        /// The string resolver.
        /// </param>
        /// <param name="selectionSupport">
        /// The selection support.
        /// </param>
        /// <param name="localControlsSupport">
        /// The local controls support.
        /// </param>
        [ImportingConstructor]
        public EndCallControlOverview(
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<Support.ISelectionSupport> selectionSupport,
            Lazy<Support.LocalControls.ILocalControlsSupport> localControlsSupport)
            : base(stringResolver, selectionSupport, localControlsSupport)
        {
        }

        /// <summary>
        /// The update side.
        /// </summary>
        /// <param name="side">
        /// The side.
        /// </param>
        /// <param name="trimmers">
        /// The trimmers.
        /// </param>
        /// <param name="useCallControl">
        /// The use call control.
        /// </param>
        [RQM(28728, "https://tracker.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=28728")]
        protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useCallControl)
        {
            // Ending calls is always per ear, so binaural coordination is forced off on every
            // update.
            this.IsBinauralCoordinationEnabled = false;

            var usageList = new List<Support.LocalControls.LocalControlUse>();
            // The first entry is always present, EndCallButton or Undefined, so the list keeps a
            // stable position for the button.
            if (useCallControl && this.LocalControlsSupport.Value.HasAnyPushButton(side))
            {
                usageList.Add(Support.LocalControls.LocalControlUse.EndCallButton);
            }
            else
            {
                usageList.Add(Support.LocalControls.LocalControlUse.Undefined);
            }

            // The tap entry reports TapAnswerCall even on the end-call overview, using the same
            // trimmer and group as the answer-call screen.
            if (PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "TapCallControlOnOff", "EndUserSettings") != null)
            {
                // An existing but disabled tap trimmer adds Undefined instead of being skipped,
                // which is different from a side with no tap support at all.
                if (this.LocalControlsSupport.Value.IsLocalControlEnabled(
                    "TapCallControlOnOff",
                    "EndUserSettings",
                    side,
                    trimmers))
                {
                    usageList.Add(Support.LocalControls.LocalControlUse.TapAnswerCall);
                }
                else
                {
                    usageList.Add(Support.LocalControls.LocalControlUse.Undefined);
                }
            }

            // Each call replaces this side's usage with one or two entries.
            this.LocalControlUsage.Assign(side, usageList.ToArray());
        }

        /// <summary>
        /// The end call control overview factory.
        /// </summary>
        [ImportingFactory]
        public delegate EndCallControlOverview Factory();
    }   
}
