using System;

using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    [Export(typeof(IncompatibleSettingsViewModel), IsSingleton = false)]
    public class IncompatibleSettingsViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IIncompatibleSettingsHandlerFactory> incompatibleSettingsHandlerFactory;
        private IIncompatibleSettingsHandler incompatibleSettingsHandler;
        /// <summary>
        /// Stays null until the user picks a side. OK is refused while it has no value.
        /// </summary>
        private StrictSide? chosenSide;
        private Action<BinauralConflictDecision[]> closingAction;
        private Incompatibility incompatibility;
        protected BinauralConflictDecision[] decisions;

        /// <summary>
        /// Returns Ok button command
        /// </summary>
        protected UICommand OkCommand { get; private set; }

        [ImportingConstructor]
        public IncompatibleSettingsViewModel(
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IIncompatibleSettingsHandlerFactory> incompatibleSettingsHandlerFactory,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.fittingSupport = fittingSupport;
            this.incompatibleSettingsHandlerFactory = incompatibleSettingsHandlerFactory;
            this.Left = new IncompatibleSettingsSide(SelectSide, StrictSide.Left);
            this.Right = new IncompatibleSettingsSide(SelectSide, StrictSide.Right);
        }

        /// <summary>
        /// Call this method before opening the view
        /// </summary>
        /// <param name="incompatibilityMode">Determines the type of conflicting settings on that this ViewModel will act on</param>
        public void Configure(Incompatibility incompatibilityMode, Action<BinauralConflictDecision[]> closingCallback)
        {
            this.closingAction = closingCallback;
            this.incompatibility = incompatibilityMode;
            // The header and title keys depend on the incompatibility, so they must be resolved
            // again once the mode is set.
            OnLanguageChanged();
        }

        public IncompatibleSettingsSide Left { get; }
        public IncompatibleSettingsSide Right { get; }
        public string Header { get; private set; }

        /// <summary>
        /// Method is called when the view is loaded.
        /// Used for filling in the list of conflicting inputs with data.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The handler is created here rather than in the constructor, because the
            // incompatibility is only known after Configure.
            incompatibleSettingsHandler = incompatibleSettingsHandlerFactory.Value.Create(incompatibility);
            var conflictingSettings = incompatibleSettingsHandler.IncompatibleSettings(fittingSupport.Value.SessionId);
            this.Left.Items.AddRange(conflictingSettings.Left);
            this.Right.Items.AddRange(conflictingSettings.Right);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // This runs on every close. If the dialog was closed without OK, decisions is still
            // null and null is passed to the callback.
            closingAction?.Invoke(decisions);
        }

        /// <summary>
        /// Adds commands to this VM
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            this.OkCommand = new UICommand(ExecuteOk, CanExecuteOk)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label"
            };

            this.Commands.Add(OkCommand);
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            this.Header = GetLocalizedString($"String.IncompatibleSettings.{incompatibility}.Header");
            this.Title = GetLocalizedString($"String.IncompatibleSettings.{incompatibility}.Title");
        }

        /// <summary>
        /// Checks whether the Ok selection command is availbale
        /// </summary>
        private bool CanExecuteOk()
        {
            // OK is enabled once either side is checked. SelectSide keeps exactly one side
            // checked.
            return this.Left.SelectSideCommand.IsChecked || this.Right.SelectSideCommand.IsChecked;
        }

        protected virtual void ExecuteOk()
        {
            if (!this.chosenSide.HasValue)
            {
                // This guards against OK being executed without a chosen side, even though
                // CanExecuteOk should prevent it.
                throw new InvalidOperationException("Conflict resolution is not set. Side is unknown.");
            }

            this.decisions = this.incompatibleSettingsHandler.ResolveConflict(fittingSupport.Value.SessionId, this.chosenSide.Value);
            this.DialogResult = true;
        }

        /// <summary>
        /// This method gets invoked by the data part of this class. Usually
        /// the data part will fill in the selected side in the first step.
        /// Usually it will invoke this method to keep the UI in sync with
        /// the internals of this class.
        /// </summary>
        private void SelectSide(StrictSide side)
        {
            this.chosenSide = side;
            // Unchecking the other side first keeps the two side choices mutually exclusive.
            if (side == StrictSide.Left)
            {
                this.Right.SelectSideCommand.IsChecked = false;
                this.Left.SelectSideCommand.IsChecked = true;
            }
            else
            {
                this.Left.SelectSideCommand.IsChecked = false;
                this.Right.SelectSideCommand.IsChecked = true;
            }
        }
    }
}
