/*
 * Drives the navigation host's state: whether the sub-navigation is pinned, whether its overlay is
 * open, whether the main navigation logo shows, and whether the audio player panel is expanded.
 * The pin controller supplies the pin state. Its events feed IsSubNavigationPinned, whose change
 * handler opens the overlay on pinning and refreshes the toggle command's description and checked
 * state. Layout and shell-height events recompute logo visibility by comparing the window height
 * with a per-layout threshold. The toggle command must already exist before any pin change is
 * handled, because the refresh dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.MVVM;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Shell.NavigationHost.CollapseController;

namespace Galmeria.Phoenix.GenieViews.NavigationHost
{
    [Export(typeof(NavigationHostViewModel), IsSingleton = false)]
    public class NavigationHostViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IUiLayoutManager> layoutManager;
        private readonly Lazy<ISubNavigationPinStateController> subNavigationPinStateController;
        private readonly Lazy<IMainWindowProvider> mainWindowProvider;

        public bool IsAudioPlayerPanelExpanded
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsMainNavigationLogoVisible
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        public AnimatedPropertyStateHolder<bool> IsSubNavigationPinned
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<bool>>(); }
            private set { SetBackingValue(value); }
        }

        public bool IsSubNavigationOverlayOpen
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public UICommand ToggleSubNavigationPinStateCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        public ICommand ShowSubNavOverlayCommand
        {
            get { return GetBackingValue<ICommand>(); }
            set { SetBackingValue(value); }
        }

        public ICommand CollapseSubNavOverlayCommand
        {
            get { return GetBackingValue<ICommand>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Minimum window height at which the logo stays visible, per layout. With 0, Default
        /// always shows it; with 850, Under900p hides it in an 800-high window and shows it at 850.
        /// Only these two layouts have entries, so a lookup for any other layout throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly IReadOnlyDictionary<UiLayout, double> collapsedGenieLogoHeightThresholdDictionary =
            new Dictionary<UiLayout, double>
            {
                // 172's layouts (iterated by UiLayoutManager, so no names added): General is Default, Small is Under900p
                { UiLayout.Default, 0 },
                { UiLayout.Under900p, 850 },
            };

        [ImportingConstructor]
        public NavigationHostViewModel(
            Lazy<IUiLayoutManager> layoutManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISubNavigationPinStateController> subNavigationCollapseController,
            Lazy<IMainWindowProvider> mainWindowProvider) : base(viewModelSupport)
        {
            this.layoutManager = layoutManager;
            this.subNavigationPinStateController = subNavigationCollapseController;
            this.mainWindowProvider = mainWindowProvider;

            // Created in the constructor so the holder exists before Initialize attaches its
            // handler and seeds its value.
            this.IsSubNavigationPinned = new AnimatedPropertyStateHolder<bool>();
        }

        public override void Initialize()
        {
            base.Initialize();
            this.IsMainNavigationLogoVisible = true;
            // The handler is attached before the seeding assignment below. Pinning forces the
            // overlay open; unpinning leaves the overlay as it is.
            this.IsSubNavigationPinned.CurrentValueChanged += delegate(object s, EventArgs<bool> e)
            {
                if (e.Value)
                {
                    this.IsSubNavigationOverlayOpen = true;
                }
                this.RefreshToggleSubNavigationPinStateCommand();
            };
            // Seeds the pin state from the controller's current value.
            this.IsSubNavigationPinned.CurrentValue = this.subNavigationPinStateController.Value.IsSubNavPinned;
        }

        /// <summary>
        /// Adds the commands of this view model
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            // Toggling is delegated to the controller, and the command can execute only while the
            // sub-navigation is not forced to unpin.
            this.ToggleSubNavigationPinStateCommand =
                new UICommand(
                    () => this.subNavigationPinStateController.Value.TogglePinState(),
                    () => !this.subNavigationPinStateController.Value.IsSubNavForcedToUnpin)
                {
                    Id = "ToggleSubNavigationPinState"
                };
            // Gives the new command its initial description and checked state.
            this.RefreshToggleSubNavigationPinStateCommand();
            // Both overlay commands route through SetOverlayState, which ignores them while the
            // sub-navigation is pinned.
            this.ShowSubNavOverlayCommand = new RelayCommand(() => this.SetOverlayState(true));
            this.CollapseSubNavOverlayCommand = new RelayCommand(() => this.SetOverlayState(false));
        }

        /// <summary>
        /// Subscribe to this modules events
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<UiLayoutChangedEvent>(this.OnUiLayoutChangedEvent);
            this.SubscribeToEvent<AudioPlayerPanelStateChangedEvent>(this.OnAudioPlayerPanelStateChanged);
            this.SubscribeToEvent<SubNavigationPinStateChangedEvent>(this.OnSubNavigationPinStateChangedEvent);
            this.SubscribeToEvent<SubNavigationForcedUnpinStateChangedEvent>(this.OnSubNavigationForcedUnpinStateChangedEvent);
            this.SubscribeToEvent<ShellSizeChangedEvent>(this.OnShellSizeChangedEvent);
        }

        /// <summary>
        /// Unsubscribe from this modules events
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<UiLayoutChangedEvent>(this.OnUiLayoutChangedEvent);
            this.UnsubscribeFromEvent<AudioPlayerPanelStateChangedEvent>(this.OnAudioPlayerPanelStateChanged);
            this.UnsubscribeFromEvent<SubNavigationPinStateChangedEvent>(this.OnSubNavigationPinStateChangedEvent);
            this.UnsubscribeFromEvent<SubNavigationForcedUnpinStateChangedEvent>(this.OnSubNavigationForcedUnpinStateChangedEvent);
            this.UnsubscribeFromEvent<ShellSizeChangedEvent>(this.OnShellSizeChangedEvent);
        }

        /// <summary>
        /// The audio player panel expansion state has changed. 
        /// </summary>
        private void OnAudioPlayerPanelStateChanged(AudioPlayerPanelStateChangedEvent e)
        {
            this.IsAudioPlayerPanelExpanded = e.IsAudioPlayerPanelExpanded;
        }

        private void OnUiLayoutChangedEvent(UiLayoutChangedEvent e)
        {
            // Logo visibility depends on the layout's threshold, so it is recomputed only when the
            // layout actually changes.
            if (e.PreviousLayout != e.CurrentLayout)
            {
                this.RefreshGenieLogoVisibility();
            }
        }

        private void OnShellSizeChangedEvent(ShellSizeChangedEvent e)
        {
            // Width changes are ignored because only the window height is compared with the
            // threshold.
            if (e.HeightChanged)
            {
                this.RefreshGenieLogoVisibility();
            }
        }

        private void OnSubNavigationPinStateChangedEvent(SubNavigationPinStateChangedEvent e)
        {
            this.IsSubNavigationPinned.CurrentValue = e.NewPinState;
        }

        private void OnSubNavigationForcedUnpinStateChangedEvent(SubNavigationForcedUnpinStateChangedEvent e)
        {
            // Three cases. A forced unpin clears the pin and collapses the overlay. Lifting it
            // while the controller still reports pinned reopens the overlay and stores true
            // through StoreNextValue. Otherwise the pin stays cleared.
            if (e.NewForcedUnpinState)
            {
                this.IsSubNavigationPinned.CurrentValue = false;
                // The null-conditional call skips collapsing when the command has not been created
                // yet.
                this.CollapseSubNavOverlayCommand?.Execute(null);
            }
            else if (this.subNavigationPinStateController.Value.IsSubNavPinned)
            {
                // The overlay is opened before StoreNextValue is called, because SetOverlayState
                // does nothing while CurrentValue is true.
                this.ShowSubNavOverlayCommand.Execute(null);
                this.IsSubNavigationPinned.StoreNextValue(true);
            }
            else
            {
                this.IsSubNavigationPinned.CurrentValue = false;
            }

            // Runs in every case, so the description leaves the disabled text as soon as the
            // forced unpin ends.
            this.RefreshToggleSubNavigationPinStateCommand();
        }

        private void RefreshGenieLogoVisibility()
        {
            // The TryParse result is not checked; if the id does not parse, layout holds the
            // enum's zero value, and that value is looked up.
            Enum.TryParse(this.layoutManager.Value.CurrentLayout.Id, out UiLayout layout);
            // Example: with layout Under900p, an ActualHeight of 849 hides the logo and 850 shows
            // it.
            this.IsMainNavigationLogoVisible = this.mainWindowProvider.Value.MainWindow.ActualHeight >= this.collapsedGenieLogoHeightThresholdDictionary[layout];
        }

        private void RefreshToggleSubNavigationPinStateCommand()
        {
            // A forced unpin takes precedence over the pin state and selects the Disabled text;
            // otherwise CurrentValue picks the Pinned or Unpinned text.
            var description = this.subNavigationPinStateController.Value.IsSubNavForcedToUnpin
                ? "String.Shell.SubNavigation.TogglePinState.Disabled.Description"
                : this.IsSubNavigationPinned.CurrentValue
                    ? "String.Shell.SubNavigation.TogglePinState.Pinned.Description"
                    : "String.Shell.SubNavigation.TogglePinState.Unpinned.Description";
            this.ToggleSubNavigationPinStateCommand.DescriptionKey = description;
            this.ToggleSubNavigationPinStateCommand.IsChecked = this.IsSubNavigationPinned.CurrentValue;
            this.ToggleSubNavigationPinStateCommand.Refresh();
        }

        private void SetOverlayState(bool newState)
        {
            // While pinned, the overlay state is left unchanged, so the overlay opened by pinning
            // stays open until the pin is cleared.
            if (this.IsSubNavigationPinned.CurrentValue)
            {
                return;
            }

            this.IsSubNavigationOverlayOpen = newState;
        }

    }
}
