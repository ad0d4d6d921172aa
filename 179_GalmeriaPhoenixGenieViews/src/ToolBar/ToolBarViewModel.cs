using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ToolBar
{
    /// <summary>
    /// Toolbar View Model.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.CommonUI.ToolBarViewModelBase" />
    /// <seealso cref="Galmeria.Phoenix.CommonUI.ICanBlockUserInteraction" />
    [Export(typeof(ToolBarViewModel), IsSingleton = false)]
    public class ToolBarViewModel : ToolBarViewModelBase, ICanBlockUserInteraction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarViewModel"/> class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="pediatricFittingModeData">The pediatric fitting mode data.</param>
        [ImportingConstructor]
        public ToolBarViewModel(
            IViewModelSupport viewModelSupport, 
            PediatricFittingModeData.Factory pediatricFittingModeData) : base(viewModelSupport)
        {
            // The pediatric command is created here, before AddCommands, and wrapped in its own
            // PediatricFittingModeData.
            PediatricFitting = pediatricFittingModeData(CreateCommand("MenuAndToolBar.PediatricPanel"));            
            // The bar starts out interactive.
            IsInteractive = true;
        }

        /// <summary>
        /// Gets the left tool bar items.
        /// </summary>
        public IEnumerable<IUIDataItem> LeftToolBarItems { get; private set; }
 
        /// <summary>
        /// Gets the middle tool bar items.
        /// </summary>
        public IEnumerable<IUIDataItem> MidToolBarItems { get; private set; }

        /// <summary>
        /// Gets the right tool bar items.
        /// </summary>
        public IEnumerable<IUIDataItem> RightToolBarItems { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is interactive.
        /// </summary>
        public bool IsInteractive
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets the left tool bar item ids.
        /// </summary>
        protected virtual IEnumerable<string> LeftToolBarItemIds { get; } =
        new[]
        { 
            "MenuAndToolBar.CalculatePrescribedSettings",
            "MenuAndToolBar.MuteRight",
            "MenuAndToolBar.MuteLeft",
            "MenuAndToolBar.Undo",
            "MenuAndToolBar.Redo",
            "MenuAndToolBar.LinkEndUser"
        };

        /// <summary>
        /// Gets the middle tool bar item ids.
        /// </summary>
        protected virtual IEnumerable<string> MidToolBarItemIds { get; } =
            new[]
            {
                "MenuAndToolBar.Detect",
                "MenuAndToolBar.Connect",
                "MenuAndToolBar.Disconnect"
            };

        /// <summary>
        /// Gets the right tool bar item ids.
        /// </summary>
        protected virtual IEnumerable<string> RightToolBarItemIds { get; } =
            new[]
            {
                "MenuAndToolBar.LogIn",
                "MenuAndToolBar.ShowLoggedInUserInfo",
                "MenuAndToolBar.ColoringBooks",
                "MenuAndToolBar.NotificationCenter",
                "MenuAndToolBar.PrintFromToolbar",
                "MenuAndToolBar.ContextHelp",
                "MenuAndToolBar.EndSession"
            };

        /// <summary>
        /// Gets a value representing pediatric fitting mode data.
        /// </summary>
        public PediatricFittingModeData PediatricFitting { get; }

        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();
            // Runs after base initialization, so the pediatric state is set before the bar is
            // first shown.
            PediatricFitting.Update();
        }

        /// <summary>
        /// Add commands of this view model.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            // Uses the virtual id lists, so subclasses change the contents and order of each group
            // by overriding them.
            LeftToolBarItems = CreateItems(LeftToolBarItemIds);
            MidToolBarItems = CreateItems(MidToolBarItemIds);
            RightToolBarItems = CreateItems(RightToolBarItemIds);
        }

        /// <inheritdoc />
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<PediatricFittingModeEnterEvent>(OnPediatricFittingModeEntered);
            this.SubscribeToEvent<PediatricFittingModeLeftEvent>(OnPediatricFittingModeLeft);
            this.SubscribeToEvent<ToolBarCommandsRequerySuggestedEvent>(OnToolBarCommandsRequerySuggested);
        }
        
        /// <inheritdoc />
        protected override void UnsubscribeFromEvents()
        {
            // Base handlers are removed first, the opposite of the order in TopBarViewModel.
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<PediatricFittingModeEnterEvent>(OnPediatricFittingModeEntered);
            this.UnsubscribeFromEvent<PediatricFittingModeLeftEvent>(OnPediatricFittingModeLeft);
            this.UnsubscribeFromEvent<ToolBarCommandsRequerySuggestedEvent>(OnToolBarCommandsRequerySuggested);
        }

        /// <inheritdoc />
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Refreshes commands so their text and state match the new language.
            RefreshCommands();
        }        

        private void OnPediatricFittingModeEntered(PediatricFittingModeEnterEvent obj)
        {
            PediatricFitting.Update();
        }

        private void OnPediatricFittingModeLeft(PediatricFittingModeLeftEvent obj)
        {
            // Leaving the mode only clears availability; entering it runs a full Update so the age
            // range is rebuilt.
            PediatricFitting.Disable();
        }

        private void OnToolBarCommandsRequerySuggested(ToolBarCommandsRequerySuggestedEvent obj)
        {
            RefreshCommands();
        }
        
        private void RefreshCommands()
        {
            // The middle group is not refreshed here.
            foreach (var cmd in LeftToolBarItems)
            {
                cmd.Refresh();
            }

            foreach (var cmd in RightToolBarItems)
            {
                cmd.Refresh();
            }

            PediatricFitting.RefreshCommand();
        }
    }    
}
