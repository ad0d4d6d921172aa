/*
 * Tracks which ear a feedback view works on, offering Right, Both and Left as commands whose
 * enablement comes from the caller-supplied side predicates. A side becomes selected in one of two
 * ways: the user executes a command, or SetSelectedEar picks one from which single sides the
 * predicate allows. Both ways store the chosen side array and then raise SelectedEarChanged.
 * SelectedSides reads that stored array, but only while a SelectedEarCommand is also set. The
 * constructor flag decides whether commands get labels, whether their IsChecked marks are kept
 * exclusive, and whether executing a command updates SelectedEarCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Metadata;
// using Galmeria.Phoenix.Scripting;

namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    public class EarSideSelectorData : PhoenixLanguageAwareBase
    {
        /// <summary>
        /// Starting with an empty handler lets the class raise the event directly, without a null
        /// check.
        /// </summary>
        public event EventHandler SelectedEarChanged = (sender, args) => { };

        private const string EarSideSelectorIdBoth = "EarSideSelector.Both";
        private const string EarSideSelectorIdRight = "EarSideSelector.Right";
        private const string EarSideSelectorIdLeft = "EarSideSelector.Left";

        /// <summary>
        /// Called with the sides one command covers, for example { Right, Left } for Both;
        /// SetSelectedEar calls it with single sides only.
        /// </summary>
        private readonly Func<StrictSide[], bool> canSelectSide;
        /// <summary>
        /// Only consulted when the new front end is off; with it on, each command's third predicate
        /// is always true.
        /// </summary>
        private readonly Func<StrictSide[], bool> isSideAvailable;

        private readonly bool isGenieNewFrontEndEnabled;
        

        public EarSideSelectorData(
            Func<StrictSide[], bool> canSelectSide,
            Func<StrictSide[], bool> isSideAvailable,
            bool isGenieNewFrontEndEnabled)
        {
            // Must be assigned before EarsCommands is built, because the LabelKey initializers
            // read it right away, while the command lambdas read it only when invoked.
            this.isGenieNewFrontEndEnabled = isGenieNewFrontEndEnabled;
            this.canSelectSide = canSelectSide;
            this.isSideAvailable = isSideAvailable;

            // Built in Right, Both, Left order. Each Id also serves as its GraphicKey, and both
            // SetSelectedEar and ExecuteSelectEarCommand look commands up by that Id.
            this.EarsCommands = new UICollection<UICommand>
                                {
                                    new UICommand(() => this.ExecuteSelectEarCommand(EarSideSelectorData.EarSideSelectorIdRight, StrictSide.Right),
                                                 () => this.CanSelectEar(StrictSide.Right),
                                                 () => this.isGenieNewFrontEndEnabled || this.IsSideAvailable(StrictSide.Right),
                                                  null,
                                                 null)
                                    {
                                        Id = EarSideSelectorData.EarSideSelectorIdRight,
                                        GraphicKey = EarSideSelectorData.EarSideSelectorIdRight,
                                        LabelKey = this.isGenieNewFrontEndEnabled ? "String.FeedbackManager.Command.SelectRight" : null
                                    },
                                    new UICommand(() => this.ExecuteSelectEarCommand(EarSideSelectorData.EarSideSelectorIdBoth, StrictSide.Right, StrictSide.Left),
                                                () => CanSelectEar(StrictSide.Right, StrictSide.Left),
                                                () => this.isGenieNewFrontEndEnabled || this.IsSideAvailable(StrictSide.Right, StrictSide.Left),
                                                null,
                                                null)
                                    {
                                        Id = EarSideSelectorData.EarSideSelectorIdBoth,
                                        GraphicKey = EarSideSelectorData.EarSideSelectorIdBoth,
                                        LabelKey = this.isGenieNewFrontEndEnabled ? "String.FeedbackManager.Command.SelectBoth" : null
                                    },
                                    new UICommand(() => this.ExecuteSelectEarCommand(EarSideSelectorData.EarSideSelectorIdLeft, StrictSide.Left),
                                                 () => this.CanSelectEar(StrictSide.Left),
                                                 () => this.isGenieNewFrontEndEnabled || this.IsSideAvailable(StrictSide.Left),
                                                 null,
                                                 null)
                                    {
                                        Id = EarSideSelectorData.EarSideSelectorIdLeft,
                                        GraphicKey = EarSideSelectorData.EarSideSelectorIdLeft,
                                        LabelKey = this.isGenieNewFrontEndEnabled ? "String.FeedbackManager.Command.SelectLeft" : null
                                    }
                                };
        }

        public UICollection<UICommand> EarsCommands { get; private set; }

        public UICommand SelectedEarCommand
        {
            get
            {
                return GetBackingValue<UICommand>();
            }
            set
            {
                this.SetBackingValue(value);
            }
        }

        /// <summary>
        /// Empty while no command is selected or no sides are stored, for example after
        /// SetSelectedEar found neither ear selectable.
        /// </summary>
        public IEnumerable<StrictSide> SelectedSides
        {
            get
            {
                if (this.SelectedEarCommand != null && this.selectedSides != null)
                {
                    return this.selectedSides;
                }

                return Enumerable.Empty<StrictSide>();
            }
        }       
        
        /// <summary>
        /// Forwards Refresh to every command in Right, Both, Left order.
        /// </summary>
        public void Refresh()
        {
            this.EarsCommands
                        .ForEach(c => c.Refresh());
        }

        /// <summary>
        /// Picks the widest selection the predicate allows, checking Left and Right one at a time:
        /// both allowed selects Both, one allowed selects that side, and none clears the selection.
        /// For example, if only Right passes, the Right command is selected and sides becomes {
        /// Right }.
        /// </summary>
        public void SetSelectedEar()
        {
            StrictSide[] sides = null;

            // Unchecking before nulling clears the mark in either front end mode; sides stays
            // null, so SelectedSides becomes empty.
            if (!CanSelectEar(StrictSide.Left) && !CanSelectEar(StrictSide.Right))
            {
                if (this.SelectedEarCommand != null)
                {
                    this.SelectedEarCommand.IsChecked = false;
                }

                this.SelectedEarCommand = null;
            }
            else if (CanSelectEar(StrictSide.Left) && CanSelectEar(StrictSide.Right))
            {
                this.SelectedEarCommand = EarsCommands.FirstOrDefault(c => c.Id == EarSideSelectorData.EarSideSelectorIdBoth);

                // Stored as Left, Right, while executing the Both command stores Right, Left, so
                // callers should not rely on element order.
                sides = new[] { StrictSide.Left, StrictSide.Right };
            }
            else if (CanSelectEar(StrictSide.Right))
            {
                this.SelectedEarCommand = EarsCommands.FirstOrDefault(c => c.Id == EarSideSelectorData.EarSideSelectorIdRight);

                sides = new[] { StrictSide.Right };
            }
            else
            {
                this.SelectedEarCommand = EarsCommands.FirstOrDefault(c => c.Id == EarSideSelectorData.EarSideSelectorIdLeft);

                sides = new[] { StrictSide.Left };
            }

            // With the old front end, IsChecked is left as it was, apart from the clearing branch
            // above.
            if (this.isGenieNewFrontEndEnabled && this.SelectedEarCommand != null)
            {
               this.EarsCommands
                        .ForEach(c => c.IsChecked = false);

                this.SelectedEarCommand.IsChecked = true;
            }

            // Stored before the event is raised, so handlers that read SelectedSides see the new
            // value.
            this.selectedSides = sides;
            this.SelectedEarChanged(this, EventArgs.Empty);
        }

        private IEnumerable<StrictSide> selectedSides;

        private bool IsSideAvailable(params StrictSide[] sides)
        {
            return this.isSideAvailable(sides);
        }

        private bool CanSelectEar(params StrictSide[] sides)
        {
            return this.canSelectSide(sides);
        }

        /// <summary>
        /// Runs when the user picks a command. With the new front end it makes the executed command
        /// the only checked one and the selected one; with the old front end it changes neither.
        /// </summary>
        private void ExecuteSelectEarCommand(string executedCommandId, params StrictSide[] sides)
        {
            if (this.isGenieNewFrontEndEnabled)
            {
                // Ids come from the fixed constants the commands were built with, so this lookup
                // finds a match.
                UICommand selectedEarCommand = this.EarsCommands.First(e => e.Id == executedCommandId);
                selectedEarCommand.IsChecked = true;

                this.EarsCommands
                        .Where(e => e.Id != executedCommandId)
                        .ForEach(c => c.IsChecked = false);

                this.SelectedEarCommand = selectedEarCommand;
            }

            // With the old front end, SelectedEarCommand keeps whatever SetSelectedEar last set,
            // so SelectedSides returns these sides only if that value is not null.
            this.selectedSides = sides;
            this.SelectedEarChanged(this, EventArgs.Empty);
        }
    }
}
