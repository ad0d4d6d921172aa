/*
 * View model for an enlarged graph dialog. The module's Configure sets the graph name and minimum
 * size. The ear side is derived from the name. Under the new fitting experience, the dialog closes
 * itself when a view whose name does not start with "floating" is about to activate.
 */
namespace Galmeria.Phoenix.GenieViews.EnlargedGraph
{
    using System;
    using System.Windows;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    [Export(typeof(EnlargedGraphViewModel), IsSingleton = false)]
    public class EnlargedGraphViewModel : PhoenixViewModelBase, ITransitionAware
    {
        [ImportingConstructor]
        public EnlargedGraphViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        public string GraphName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public Size? MinimumSize
        {
            get => GetBackingValue<Size?>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The match is case-insensitive. For example, "FloatingLeftGraph" contains "left" and
        /// gives Left, while any name without "left" gives Right.
        /// </summary>
        public StrictSide Side => GraphName.ToLowerInvariant().Contains(StrictSide.Left.ToString().ToLowerInvariant()) ? StrictSide.Left : StrictSide.Right;

        public bool ShouldICloseBeforeOpeningNewView(string viewName, string targetRegion, bool isPopupView)
        {
            // Only a non-popup view headed for "MainRegion" makes this dialog close first. Popups
            // and other regions leave it open.
            if (isPopupView || targetRegion != "MainRegion")
            {
                return false;
            }

            return true;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            if (IsFeatureEnabled(FeatureName.GenieNoahFittingExperience))
            {
                SubscribeToEvent<BeforeNewViewActivatedEvent>(OnNewViewActivated, EventThread.Main);
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            if (IsFeatureEnabled(FeatureName.GenieNoahFittingExperience))
            {
                UnsubscribeFromEvent<BeforeNewViewActivatedEvent>(OnNewViewActivated);
            }
        }

        /// <summary>
        /// Sets DialogResult to true and always reports that closing succeeded.
        /// </summary>
        public override bool TryClose()
        {
            DialogResult = true;
            return true;
        }

        private void OnNewViewActivated(BeforeNewViewActivatedEvent e)
        {
            // For example, "FloatingRightGraph" keeps the dialog open, while a main view name
            // without that prefix closes it.
            if (!e.ViewName.ToLowerInvariant().StartsWith("floating"))
            {
                TryClose();
            }
        }
    }
}
