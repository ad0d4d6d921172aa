/*
 * Keeps the sub navigation's pin state as a user preference and decides whether the shell is too
 * narrow to keep it pinned. Initialize reads the feature toggle, clears the forced-unpin flag and
 * listens both for shell size changes and for the main window's rendering. Each width goes through
 * UpdateSubNavForcedUnpinState, which compares it with the current layout's threshold. Pin, Unpin
 * and TogglePinState write the preference and publish SubNavigationPinStateChangedEvent, while a
 * change of the forced flag publishes SubNavigationForcedUnpinStateChangedEvent. With the toggle
 * off, the pin state always reads as pinned and writes are dropped without an event.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Shell.NavigationHost.CollapseController {
    /// <summary>
    /// Indicates that the forced unpin state of the sub navigation has changed.
    /// This event is signaled when the forced unpin state is changed.
    /// </summary>
    public class SubNavigationForcedUnpinStateChangedEvent : PhoenixEvent<SubNavigationForcedUnpinStateChangedEvent> {
        public bool NewForcedUnpinState { get; set; }
    }

    /// <summary>
    /// Indicates that a view has set a new pin state to the sub navigation.
    /// This event is signaled when a control has changed the pin state.
    /// </summary>
    public class SubNavigationPinStateChangedEvent : PhoenixEvent<SubNavigationPinStateChangedEvent> {
        public bool NewPinState { get; set; }
    }

    [Export(typeof(ISubNavigationPinStateController), typeof(IPhoenixModule), IsSingleton = true)]
    public class SubNavigationPinStateController : Module, ISubNavigationPinStateController {
        readonly PreferencePath subNavigationPinnedPreferencePath = new PreferencePath {
            Category = "Shell",
            Element = "SubNavigationPinned"
        };

        readonly IReadOnlyDictionary<UiLayout, double> forcedUnpinWidthThresholdDictionary = new Dictionary<UiLayout, double>() {
            // 172's layouts (iterated by UiLayoutManager, so no names added): the 1600-wide Default layout's threshold (GridLayout)
            // and the smaller screens' Under900p one (FullSize, 1280 wide and up)
            {UiLayout.Default , 1584d},
            {UiLayout.Under900p , 1264d}
        };

        bool subNavFeatureToggleEnabled;
		/// <summary>
		/// Set on the first forced unpin and never cleared, so the usage logger hears of it at most
		/// once per instance.
		/// </summary>
		bool isForcedUnpinLogged;

        readonly Lazy<IPreferenceManager> preferenceManager;
        readonly Lazy<IUiLayoutManager> uiLayoutManager;
        readonly Lazy<IUsageLogger> usageLogger;
        readonly Lazy<IMainWindowProvider> mainWindowProvider;

        [ImportingConstructor]
        public SubNavigationPinStateController(
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IUiLayoutManager> uiLayoutManager,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IMainWindowProvider> mainWindowProvider,
            IModuleSupport moduleSupport
        ) : base(moduleSupport) {
            this.preferenceManager = preferenceManager;
            this.uiLayoutManager = uiLayoutManager;
            this.usageLogger = usageLogger;
            this.mainWindowProvider = mainWindowProvider;
        }

        public override void Initialize() {
            subNavFeatureToggleEnabled = IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SubNavigationController);
            // Starting from false means the first width under the threshold counts as a change and
            // publishes the event.
            IsSubNavForcedToUnpin = false;
            SubscribeToEvent<ShellSizeChangedEvent>(OnShellSizeChangedEvent, EventThread.UIThread);
            mainWindowProvider.Value.MainWindow.ContentRendered += OnShellContentRendered;
        }

		void OnShellContentRendered(object sender, EventArgs e) {
			// The rendered window's actual width is the first width checked, before any
			// size-changed event has arrived.
			double contentRenderedShellSize = mainWindowProvider.Value.MainWindow.ActualWidth;
            UpdateSubNavForcedUnpinState(contentRenderedShellSize);
		}

        void OnShellSizeChangedEvent(ShellSizeChangedEvent e) {
            // Height-only changes are ignored, and with the toggle off a size change leaves the
            // forced flag as it is.
            if (!e.WidthChanged || !subNavFeatureToggleEnabled) { return; }
            UpdateSubNavForcedUnpinState(e.NewSize.Width);
        }

        public bool IsSubNavPinned => GetSubNavPinnedPreferrence();
        public bool IsSubNavForcedToUnpin { get; protected set; }

        public void Pin() {
            SetSubNavPinnedPreferrence(true);
        }

        public void Unpin() {
            SetSubNavPinnedPreferrence(false);
        }

        /// <summary>
        /// With the toggle off, the read gives true and the write returns at once, so nothing
        /// changes.
        /// </summary>
        public void TogglePinState() {
            SetSubNavPinnedPreferrence(!IsSubNavPinned);
        }

        private bool GetSubNavPinnedPreferrence() {
            if (!subNavFeatureToggleEnabled) { return true; }

            return preferenceManager.Value.GetPreference<bool>(subNavigationPinnedPreferencePath);
        }

        private void SetSubNavPinnedPreferrence(bool newValue) {
            if (!subNavFeatureToggleEnabled) { return; }

            preferenceManager.Value.SetPreference(subNavigationPinnedPreferencePath, newValue);
            PublishEvent(new SubNavigationPinStateChangedEvent { NewPinState = newValue });
        }

        private void UpdateSubNavForcedUnpinState(double newWidth) {
            // The current layout's id is parsed into UiLayout to pick the threshold. For example,
            // in the Default layout a 1500-wide shell is under 1584 and is forced to unpin, while
            // a 1600-wide one is not. In Under900p the cut-off is 1264.
            Enum.TryParse(uiLayoutManager.Value.CurrentLayout.Id, out UiLayout uiLayout);
            var isForcedUnpin = (newWidth < forcedUnpinWidthThresholdDictionary[uiLayout]);
            SetSubNavForcedUnpinState(isForcedUnpin);
        }

        private void SetSubNavForcedUnpinState(bool newValue) {
            // Repeated widths on the same side of the threshold publish nothing, so listeners hear
            // only real switches.
            if (IsSubNavForcedToUnpin == newValue) { return; }
            IsSubNavForcedToUnpin = newValue;
            PublishEvent(new SubNavigationForcedUnpinStateChangedEvent { NewForcedUnpinState = newValue });
            
            // Only the switch into forced unpin is logged; switching back is not.
            if (IsSubNavForcedToUnpin) {
                if (!isForcedUnpinLogged) {
                    isForcedUnpinLogged = true;
                    usageLogger.Value.SubNavigationForcedToUnpin();
                }
            }
        }
    }
}
