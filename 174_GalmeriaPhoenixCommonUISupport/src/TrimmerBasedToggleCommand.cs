/*
 * Turns a two-item choice into one toggle: ToggleCommand's action switches the selection to
 * whichever item command is not currently selected and runs that item's command. The checked state
 * is true when the selected item's Id equals the Id derived from OnValue. It is recomputed after
 * the base class initializes and after the base class handles a trimmer change, not inside Execute
 * itself. Subclasses supply the on and off value strings and may override the execute, can-execute
 * and availability checks.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using System.Linq;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;


    public abstract class TrimmerBasedToggleCommand : TrimmerBasedHierarchicalUIData
    {

        #region Constructors

        protected TrimmerBasedToggleCommand(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            StrictSide? side = null)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            // The toggle delegates to the overridable methods below, so subclasses change its
            // behaviour by overriding them rather than by replacing ToggleCommand.
            this.ToggleCommand = new UICommand(this.Execute, this.CanExecute, this.IsToggleAvailable);
        }

        #endregion

        #region Properties

        public UICommand ToggleCommand { get; private set; }

        protected abstract string OnValue { get; }
        protected abstract string OffValue { get; }

        #endregion

        #region Methods

        public override void Initialize()
        {
            base.Initialize();
            this.RefreshIsChecked();
        }

        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);
            this.RefreshIsChecked();
        }

        /// <summary>
        /// The toggle can run only when something is selected and another UICommand item exists
        /// whose own CanExecute is true. SingleOrDefault expects at most one UICommand with a
        /// different Id and throws if it finds two or more.
        /// </summary>
        protected virtual bool CanExecute()
        {
            var selected = this.SelectedItem;
            var otherItem = selected != null
                ? this.Items.OfType<UICommand>().SingleOrDefault(c => c.Id != selected.Id)
                : null;

            return otherItem != null && otherItem.CanExecute(null);
        }

        protected virtual void Execute()
        {
            var selected = this.SelectedItem;
            var otherItem = selected != null
                ? this.Items.OfType<UICommand>().SingleOrDefault(c => c.Id != selected.Id)
                : null;

            // The selection is assigned even when no other item was found, which clears it. The
            // other item's command runs only when it is not null.
            this.SelectedItem = otherItem;
            if (otherItem != null)
            {
                otherItem.Execute(null);
            }
        }

        protected virtual bool IsToggleAvailable()
        {
            return this.IsAvailable;
        }

        protected virtual void RefreshIsChecked()
        {
            // Refresh follows the IsChecked assignment so the command updates its state after the
            // new value is set.
            this.ToggleCommand.IsChecked = this.SelectedItem?.Id == GetId(this.OnValue);
            this.ToggleCommand.Refresh();
        }

        #endregion
    }
}
