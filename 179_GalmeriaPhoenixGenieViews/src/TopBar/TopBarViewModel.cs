using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ToolBar;

namespace Galmeria.Phoenix.GenieViews.TopBar
{
    /// <summary>
    /// Toolbar View Model.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.GenieViews.ToolBar.ToolBarViewModel" />
    [Export(typeof(TopBarViewModel), IsSingleton = false)]
    public class TopBarViewModel : ToolBarViewModel
    {
        /// <summary>
        /// Held lazily so the layout manager is resolved only when Initialize first reads the
        /// current layout.
        /// </summary>
        private readonly Lazy<IUiLayoutManager> uiLayoutManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="TopBarViewModel"/> class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="pediatricFittingModeData">The pediatric fitting mode data.</param>
        /// <param name="uiLayoutManager">The UI layout manager.</param>
        [ImportingConstructor]
        public TopBarViewModel(
            IViewModelSupport viewModelSupport,
            PediatricFittingModeData.Factory pediatricFittingModeData,
            Lazy<IUiLayoutManager> uiLayoutManager) : base(viewModelSupport, pediatricFittingModeData)
        {
            this.uiLayoutManager = uiLayoutManager;
        }

        /// <summary>
        /// Gets the Save and Exit items.
        /// </summary>
        public IEnumerable<IUIDataItem> SaveAndExitItem { get; private set; }

        /// <summary>
        /// Gets a value indicating whether some toolbar items should be displayed only on hover.
        /// </summary>
        /// <value>True when some UI toolbar tools will be hidden and displayed on hover.</value>
        public bool AutoHideSomeControls
        {
            // Raises change notification through the backing store, so the view can bind to it and
            // react when the layout changes.
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }
        
        /// <inheritdoc />
        protected override void AddCommands()
        {
            // Base runs first so the left, middle and right items exist before the end-session
            // item is added.
            base.AddCommands();
            // Must be set before any busy-change event arrives, because RefreshCommands iterates
            // this sequence as well.
            SaveAndExitItem = CreateItems(SaveAndExitItemId);
        }

        /// <summary>
        /// Gets the left tool bar item ids.
        /// </summary>
        protected override IEnumerable<string> LeftToolBarItemIds { get; } =
            new[]
            {
                "MenuAndToolBar.CalculatePrescribedSettings",
                "MenuAndToolBar.Undo",
                "MenuAndToolBar.Redo",
                "MenuAndToolBar.MuteRight",
                "MenuAndToolBar.MuteLeft"
            };
        
        /// <summary>
        /// Gets the middle tool bar item ids.
        /// </summary>
        protected override IEnumerable<string> MidToolBarItemIds { get; } =
            new[]
            {
                "MenuAndToolBar.PrintFromToolbar",
                "MenuAndToolBar.ColoringBooks",
                "MenuAndToolBar.NotificationCenter"
            };

        /// <summary>
        /// Gets save and exit item ids.
        /// </summary>
        protected virtual IEnumerable<string> SaveAndExitItemId { get; } =
            new[]
            {
                "MenuAndToolBar.EndSession",
            };
        
        /// <summary>
        /// Gets the Right tool bar item ids.
        /// </summary>
        protected override IEnumerable<string> RightToolBarItemIds { get; } =
            new[]
            {
                "MenuAndToolBar.EditPreferences"
            };

        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();
            // Sets the starting state from the current layout, because UiLayoutChangedEvent only
            // reports later changes.
            SetAutoHideAge(uiLayoutManager.Value.CurrentLayout.Id);
        }

        /// <inheritdoc />
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Busy changes refresh every item group here, including the end-session item that the
            // base refresh leaves out.
            SubscribeToEvent<UiLayoutChangedEvent>(OnLayoutChanged);
            SubscribeToEvent<IsActiveViewBusyChangedEvent>(OnIsActiveViewBusyChanged);
        }

        /// <inheritdoc />
        protected override void UnsubscribeFromEvents()
        {
            // Unsubscribes in the reverse order of SubscribeToEvents, so base handlers are removed
            // last.
            UnsubscribeFromEvent<UiLayoutChangedEvent>(OnLayoutChanged);
            UnsubscribeFromEvent<IsActiveViewBusyChangedEvent>(OnIsActiveViewBusyChanged);
            base.UnsubscribeFromEvents();
        }

        private void OnLayoutChanged(UiLayoutChangedEvent e)
        {
            SetAutoHideAge(e.CurrentLayout);
        }
        
        /// <summary>
        /// Any layout id other than the default's name, including null or an unknown id, turns
        /// auto-hide on.
        /// </summary>
        private void SetAutoHideAge(string layoutId)
        {
            if (layoutId == UiLayout.Default.ToString())
            {
                AutoHideSomeControls = false;
                return;
            }

            AutoHideSomeControls = true;
        }

        private void RefreshCommands()
        {
            LeftToolBarItems.ForEach(cmd => cmd.Refresh());
            MidToolBarItems.ForEach(cmd => cmd.Refresh());
            RightToolBarItems.ForEach(cmd => cmd.Refresh());
            // The base RefreshCommands covers only the left and right groups, so the middle and
            // end-session items are refreshed here.
            SaveAndExitItem.ForEach(cmd => cmd.Refresh());
        }
        
        private void OnIsActiveViewBusyChanged(IsActiveViewBusyChangedEvent obj)
        {
            RefreshCommands();
        }
    }
}
