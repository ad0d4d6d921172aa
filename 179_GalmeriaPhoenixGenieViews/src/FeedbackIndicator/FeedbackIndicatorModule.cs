/*
 * Base module for the feedback indicator. It registers a left and a right view built from the same
 * view model type, and gives each view model its side and the subclass's vent suggestion. It also
 * stores each view model's pause action by side. The PauseFeedbackIndicatorInTool command runs the
 * stored actions, and the IsFeedbackIndicatorEnabledInTool condition reports whether a tool name
 * is outside the disabled list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FeedbackIndicator
{
    public abstract class FeedbackIndicatorModule : Module
    {
        /// <summary>
        /// Filled by the two view factory initializers; a later view model created for the same
        /// side overwrites that side's stored action.
        /// </summary>
        private readonly Sideable<Action> pauseActions = new Sideable<Action>();

        private static IEnumerable<string> FeedbackIndicatorDisabledToolNames => new string[] { "InSituAudiometry", "FittingAudiometricAudiogram", "FittingAudiometricRecd", "FittingAudiometricReug", "RemAutoFit", "InstrumentUpdater" };

        protected FeedbackIndicatorModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            this.RegisterViewFactory<FeedbackIndicatorView, FeedbackIndicatorViewModel>("FeedbackIndicatorLeftView", "ReusablePartRegion", delegate(FeedbackIndicatorViewModel viewModel)
            {
                viewModel.Side = StrictSide.Left;
                viewModel.SuggestClosedVent = this.SuggestClosedVent;
                pauseActions.Left = viewModel.PauseIndicatorAction;
            });
            this.RegisterViewFactory<FeedbackIndicatorView, FeedbackIndicatorViewModel>("FeedbackIndicatorRightView", "ReusablePartRegion", delegate(FeedbackIndicatorViewModel viewModel)
            {
                viewModel.Side = StrictSide.Right;
                viewModel.SuggestClosedVent = this.SuggestClosedVent;
                pauseActions.Right = viewModel.PauseIndicatorAction;
            });

            // The can-execute predicate always returns true, so pausing is offered in every state.
            var command = new PhoenixCommand(o => PauseFeedbackIndicators(), o => true) { Id = "PauseFeedbackIndicatorInTool" };
            this.RegisterCommand(command);

            this.RegisterCondition("IsFeedbackIndicatorEnabledInTool", IsFeedbackIndicatorTool);
        }

        protected abstract bool SuggestClosedVent
        {
            get;
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive match on toolName.ToString(): "RemAutoFit" gives false
        /// and any name not in the list gives true. toolName must be non-null for ToString to be
        /// called.
        /// </summary>
        internal static bool IsFeedbackIndicatorTool(object toolName)
        {
            return !FeedbackIndicatorDisabledToolNames.Contains(toolName.ToString());
        }

        private void PauseFeedbackIndicators()
        {
            pauseActions.AsEnumerable().ForEach(ac => ac.Invoke());
        }

    }
}
