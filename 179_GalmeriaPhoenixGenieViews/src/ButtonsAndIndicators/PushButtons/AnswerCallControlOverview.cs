namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    using System;
    using System.Collections.Generic;

    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.Composition;
    using Support = Galmeria.Phoenix.CommonUI.Support;

    /// <summary>
    /// The answer call control overview.
    /// </summary>
    [Export(new[] { typeof(AnswerCallControlOverview) }, IsSingleton = false)]
    public class AnswerCallControlOverview : LocalControlsOverview
    {
        /// <summary>
        /// The behavior.
        /// </summary>
        public override Support.LocalControls.LocalControlBehavior Behavior => Support.LocalControls.LocalControlBehavior.AnswerCall;

        /// <summary>
        /// The trimmer name.
        /// </summary>
        protected override string TrimmerName => "CallControlOnOff"; 

        /// <summary>
        /// The binaural trimmer name.
        /// </summary>
        protected override string BinauralTrimmerName => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnswerCallControlOverview"/> class.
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
        public AnswerCallControlOverview(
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
        protected override void UpdateSide(StrictSide side, Trimmer[] trimmers, bool useCallControl)
        {
            // Answering calls is always per ear, so binaural coordination is forced off on every
            // update.
            this.IsBinauralCoordinationEnabled = false;

            var usageList = new List<Support.LocalControls.LocalControlUse>();
            // Each side always has exactly one button entry, Undefined when there is no call
            // control or no push button, so the positions in the list stay fixed.
            if (useCallControl && this.LocalControlsSupport.Value.HasAnyPushButton(side))
            {
                usageList.Add(Support.LocalControls.LocalControlUse.AnswerCallButton);
            }
            else
            {
                usageList.Add(Support.LocalControls.LocalControlUse.Undefined);
            }

            // A tap entry is added only when the tap trimmer exists. A side therefore has one or
            // two entries, and a second entry that is Undefined means tap exists but is off.
            if (PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "TapCallControlOnOff", "EndUserSettings") != null)
            {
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

            // This replaces the usage for this side only; the other side is left unchanged.
            this.LocalControlUsage.Assign(side, usageList.ToArray());
        }

        /// <summary>
        /// The answer call control overview factory.
        /// </summary>
        [ImportingFactory]
        public delegate AnswerCallControlOverview Factory();
    }   
}
