/*
 * Builds and tracks the selectable program commands for one side of one numbered program slot. The
 * constructor turns each ProgramConfig into a command tree (plain, per-rationale or per-side) in
 * Programs, then marks the entry matching the current slot configuration as selected without
 * notifying. Executing a command calls SelectProgram with that command's Id, which finds the
 * root-to-leaf path by depth-first search, unchecks the previous path, checks the new one and
 * reports a ProgramChangeData through the callback. Selection state lives in selectedProgramData
 * and SelectedProgram, which RemoveSelection resets together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    public class ProgramSlotSideData : NotifyPropertyChanged
    {
        private const string ProgramCommandIdFormat = "Program.{0}.{1}";
        private const string RationaleCommandIdFormat = "Program.{0}.Rationale.{1}.{2}";
        private const string SideableProgramCommandIdFormat = "Program.{0}.{1}.Sideable.{2}";
        private const string ProgramToolTipKeyFormatP1 = "String.ProgramManager.Program.{0}.Description.P1";
        private const string ProgramToolTipKeyFormat = "String.ProgramManager.Program.{0}.Description";

        private readonly int index;
        private readonly StrictSide side;
        private readonly IEnumerable<ProgramConfig> availablePrograms;
        private readonly Action<ProgramChangeData> onSelectionChanged;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        /// <summary>
        /// Leaf ProgramData of the current selection, or null when nothing is selected;
        /// SelectProgram compares its Id to skip reselecting the same entry.
        /// </summary>
        private ProgramData selectedProgramData;

        public ProgramSlotSideData(
            int index,
            StrictSide side,
            IEnumerable<ProgramConfig> availablePrograms,
            Action<ProgramChangeData> onSelectionChanged,
            Sideable<SlotConfiguration> currentConfiguration,
            Lazy<ISortingService> sortingService,
            Lazy<IProgramInfoProvider> programInfoProvider,
            int maxSlotCount,
            bool enabled)
        {
            this.index = index;
            this.side = side;
            this.availablePrograms = availablePrograms;
            this.onSelectionChanged = onSelectionChanged;
            this.sortingService = sortingService;
            this.programInfoProvider = programInfoProvider;

            // Programs must exist before selection, because SelectProgramWithConfiguration
            // searches them; passing false keeps construction from invoking onSelectionChanged.
            CreatePrograms(currentConfiguration);
            SelectProgramWithConfiguration(currentConfiguration, false);
            
            // Slot 0 is always shown; other slots only when this side allows more than one slot.
            // Enabling also needs at least one command, and slot 0 ignores the enabled flag.
            ProgramsVisible = index == 0 || maxSlotCount > 1;
            ProgramsEnabled = Programs.Count > 0 && (index == 0 || enabled);

            // Gives e.g. "ProgramSlot.Left.2".
            Id = $"ProgramSlot.{side}.{index}";
        }

        /// <summary>
        /// Raised before a different entry is selected, ahead of clearing the old selection;
        /// reselecting the current Id does not raise it.
        /// </summary>
        public event EventHandler ProgramSelectionStarted;

        public string Id { get; }

        public IList<IUICommand> Programs { get; private set; }

        /// <summary>
        /// Root command of the selected path (a top-level entry of Programs), not necessarily the
        /// leaf that was executed.
        /// </summary>
        public IUICommand SelectedProgram
        {
            get => GetBackingValue<UICommand>();
            private set => SetBackingValue(value);
        }

        public string SelectedProgramLabel
        {
            get => GetBackingValue<string>();
            private set => SetBackingValue(value);
        }

        public bool ProgramsEnabled 
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool ProgramsVisible
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        private void CreatePrograms(Sideable<SlotConfiguration> currentConfiguration)
        {
            Programs = availablePrograms.Select(CreateCommandForProgram).ToList();

            var slotConfig = currentConfiguration?.Value(side);

            // When the side's configured program matches no generated command, an extra rationale
            // command is appended, labelled with the full program-plus-rationale display string,
            // so the current setting can still be found, selected and shown.
            if (slotConfig?.ProgramValue != null &&
                GetProgramDataWithConfiguration(Programs, currentConfiguration) == null)
            {
                var command = CreateCommandForRationale(slotConfig.ProgramValue, slotConfig.RationaleValue);
                command.Label = programInfoProvider.Value.GetProgramDisplayString(
                    slotConfig.ProgramValue, slotConfig.RationaleValue);
                Programs.Add(command);
            }
        }

        /// <summary>
        /// A null rationale is selectable. A rationale whose IsSelectable has no value is not.
        /// </summary>
        private ProgramData CreateCommandForRationale(ProgramTemplate programTemplate, Rationale rationale)
        {
            var id = CreateIdForCommand(programTemplate?.Name, rationale, null);
            var label = programInfoProvider.Value.GetRationaleDisplayString(rationale);

            return new ProgramData(
                () => ExecuteCommand(id, ProgramChangeKind.Rationale),
                programTemplate,
                rationale,
                null,
                () => rationale == null || (rationale.IsSelectable?.Value ?? false))
            {
                Label = label,
                DescriptionKey = GetToolTipKeyForRationale(rationale),
                Id = id
            };
        }

        /// <summary>
        /// Only the FreeField90Deg limitation has a tooltip key; a null rationale, a missing
        /// IsSelectable or any other reason yields null.
        /// </summary>
        private string GetToolTipKeyForRationale(Rationale rationale)
        {
            if (rationale != null)
            {
                switch (rationale.IsSelectable?.Reason)
                {
                    case RationaleLimitation.FreeField90Deg:
                        return "String.ProgramManager.Program.NotSelectable.FreeField90Deg.Description";
                }
            }

            return null;
        }

        private string GetToolTipKeyForProgram(ProgramTemplate program)
        {
            // Slot 0 uses the P1 variant; e.g. program name "X" at index 0 gives
            // "String.ProgramManager.Program.X.Description.P1".
            var format = index == 0 ? ProgramToolTipKeyFormatP1 : ProgramToolTipKeyFormat;
            return string.Format(CultureInfo.InvariantCulture, format, program.Name);
        }

        /// <summary>
        /// Chooses the command shape, checked in order: more than one rationale gives a submenu of
        /// rationales; a shadow-able program the opposite side may also run gives a submenu of
        /// both/right/left commands; exactly one rationale gives that rationale's command
        /// relabelled with the program name; otherwise a plain program command with no rationale.
        /// </summary>
        private IUICommand CreateCommandForProgram(ProgramConfig program)
        {
            var id = CreateIdForCommand(program.ProgramValue?.Name, null, null);
            var label = programInfoProvider.Value.GetProgramDisplayString(program.ProgramValue);

            if (program.Rationales != null && program.Rationales.Length > 1)
            {
                // Rationales are ordered by the sorting service under the key
                // "ProgramManager.Rationales", keyed on name; executing the parent runs the first
                // subcommand.
                var rationales = sortingService.Value.Sort(
                    "ProgramManager.Rationales", program.Rationales, rationale => rationale.Name);
                var commands = rationales.Select(r => CreateCommandForRationale(program.ProgramValue, r));
                var hierarchicalCommand = new HierarchicalUICommand(() =>
                {
                    commands.FirstOrDefault()?.Execute(null);
                })
                {
                    Id = id,
                    Label = label,
                    DescriptionKey = GetToolTipKeyForProgram(program.ProgramValue)
                };
                hierarchicalCommand.Subcommands.AddRange(commands);
                return hierarchicalCommand;
            }
            else if (program.IsShadowAble && program.PossibleSides.Contains(side.Flip()))
            {
                // The side commands carry the first rationale if any; a program with several
                // rationales never reaches this branch because the first branch takes it.
                var rationale = program.Rationales != null && program.Rationales.Length > 0
                    ? program.Rationales[0]
                    : null;
                var commands = CreateSideableCommands(program.ProgramValue, rationale);
                // Sorted by ResolveSideId, so the sort key leaves out the program name prefix.
                commands = sortingService.Value.Sort("ProgramManager.Sides", commands, ResolveSideId);
                var hierarchicalCommand = new HierarchicalUICommand(() =>
                {
                    ExecuteSideableCommand(commands.ToArray());
                })
                {
                    Id = id,
                    Label = label,
                    DescriptionKey = GetToolTipKeyForProgram(program.ProgramValue)
                };
                hierarchicalCommand.Subcommands.AddRange(commands);
                return hierarchicalCommand;
            }
            else if (program.Rationales != null && program.Rationales.Length == 1)
            {
                // Keeps the rationale's Id, action and selectability but shows the program label
                // instead of the rationale label.
                var subCommand = CreateCommandForRationale(program.ProgramValue, program.Rationales[0]);
                subCommand.Label = label;
                return subCommand;
            }
            else
            {
                return new ProgramData(
                        () => ExecuteCommand(id),
                        program.ProgramValue, null, null) // no rationale, no sides (ProgramData's constructor takes both)
                {
                    Label = label,
                    Id = id,
                    DescriptionKey = GetToolTipKeyForProgram(program.ProgramValue)
                };
            }
        }

        /// <summary>
        /// Cuts the Id at the first occurrence of this side's name; e.g. on the Left side
        /// "Program.P.Left.Sideable.LeftRight" becomes "Left.Sideable.LeftRight".
        /// </summary>
        private string ResolveSideId(UICommand command)
        {
            return command.Id.Substring(command.Id.IndexOf(side.ToString(), StringComparison.Ordinal));
        }

        /// <summary>
        /// Yields three commands in the order both sides, right only, left only, each carrying its
        /// side array so NotifyProgramChange can apply the selection to exactly those sides.
        /// </summary>
        private IEnumerable<UICommand> CreateSideableCommands(ProgramTemplate program, Rationale rationale)
        {
            var sides = new[] { StrictSide.Left, StrictSide.Right };
            var bothSideId = CreateIdForCommand(program?.Name, null, sides);
            yield return new ProgramData(
                () => ExecuteCommand(bothSideId),
                program,
                rationale,
                sides)
            {
                LabelKey = "String.ProgramManager.Command.SideableProgram.BothSides.Label",
                Id = bothSideId
            };

            sides = new[] { StrictSide.Right };
            var rightSideId = CreateIdForCommand(program?.Name, null, sides);
            yield return new ProgramData(
                () => ExecuteCommand(rightSideId),
                program,
                rationale,
                sides)
            {
                LabelKey = "String.ProgramManager.Command.SideableProgram.RightSide.Label",
                Id = rightSideId
            };

            sides = new[] { StrictSide.Left };
            var leftSideId = CreateIdForCommand(program?.Name, null, sides);
            yield return new ProgramData(
                () => ExecuteCommand(leftSideId),
                program,
                rationale,
                sides)
            {
                LabelKey = "String.ProgramManager.Command.SideableProgram.LeftSide.Label",
                Id = leftSideId
            };
        }

        /// <summary>
        /// Builds a command Id from the program name and this side: with a rationale, e.g.
        /// "Program.P.Rationale.R.Left"; with sides, Left then Right concatenated, e.g.
        /// "Program.P.Left.Sideable.LeftRight"; otherwise "Program.P.Left". A rationale takes
        /// precedence over sides, and a null program name gives null.
        /// </summary>
        private string CreateIdForCommand(string programName, Rationale rationale, StrictSide[] sides)
        {
            if (programName != null)
            {
                if (rationale != null)
                {
                    return string.Format(CultureInfo.InvariantCulture, RationaleCommandIdFormat, programName, rationale.Name, side);
                }
                else if (sides != null && sides.Length > 0)
                {
                    var sideableCommandPart = string.Empty;
                    if (sides.Contains(StrictSide.Left))
                    {
                        sideableCommandPart += StrictSide.Left;
                    }

                    if (sides.Contains(StrictSide.Right))
                    {
                        sideableCommandPart += StrictSide.Right;
                    }

                    return string.Format(CultureInfo.InvariantCulture, SideableProgramCommandIdFormat, programName, side, sideableCommandPart);
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, ProgramCommandIdFormat, programName, side);
                }
            }

            return null;
        }

        /// <summary>
        /// Command callbacks come through here, so a user choice always notifies; only rationale
        /// commands pass ProgramChangeKind.Rationale.
        /// </summary>
        private void ExecuteCommand(string id, ProgramChangeKind programChangeKind = ProgramChangeKind.Undefined)
        {
            SelectProgram(id, true, programChangeKind);
        }

        /// <summary>
        /// Does nothing when no command matches, leaving any previous selection in place.
        /// </summary>
        private void SelectProgramWithConfiguration(Sideable<SlotConfiguration> currentConfiguration, bool notifyChange)
        {
            var programData = GetProgramDataWithConfiguration(Programs, currentConfiguration);
            if (programData != null)
            {
                SelectProgram(programData.Id, notifyChange, ProgramChangeKind.Undefined);
            }
        }

        /// <summary>
        /// Selecting the already selected Id does nothing. Otherwise the old checked path is
        /// cleared and the new path is found root first; each item is checked and set as its
        /// parent's SelectedSubcommand, stopping at the first non-hierarchical item. An unknown Id
        /// leaves nothing selected, yet the notification step still runs.
        /// </summary>
        private void SelectProgram(string id, bool notifyChange, ProgramChangeKind programChangeKind)
        {
            if (selectedProgramData != null && selectedProgramData.Id == id)
            {
                return;
            }

            ProgramSelectionStarted?.Invoke(this, null);

            RemoveSelection();

            var itemChain = GetItemChain(id)?.ToArray();
            if (itemChain != null)
            {
                SelectedProgram = itemChain.FirstOrDefault();
                HierarchicalUICommand lastHierarchical = null;
                foreach (var item in itemChain)
                {
                    item.IsChecked = true;
                    if (lastHierarchical != null)
                    {
                        lastHierarchical.SelectedSubcommand = item;
                    }

                    if (item is HierarchicalUICommand hierarchical)
                    {
                        lastHierarchical = hierarchical;
                    }
                    else
                    {
                        break;
                    }
                }

                // The matched (deepest) item of the chain becomes selectedProgramData.
                selectedProgramData = (ProgramData)itemChain.Last();
            }

            UpdateSelectedProgramLabel();

            if (notifyChange)
            {
                NotifyProgramChange(programChangeKind);
            }
        }

        /// <summary>
        /// Without side information the configuration goes to this side only; a sideable command's
        /// Sides, e.g. Left and Right, copies the same slot configuration to each listed side,
        /// leaving other sides unset.
        /// </summary>
        private void NotifyProgramChange(ProgramChangeKind programChangeKind)
        {
            var programSlot = selectedProgramData?.SlotConfiguration;
            var sides = selectedProgramData?.Sides;

            var configuration = new Sideable<SlotConfiguration>();
            if (sides == null)
            {
                configuration.Assign(side, programSlot);
            }
            else
            {
                foreach (var currentSide in sides)
                {
                    configuration.Assign(currentSide, programSlot);
                }
            }

            var changeData = new ProgramChangeData
            {
                ProgramIndex = index,
                Configuration = configuration,
                Change = programChangeKind,
            };

            onSelectionChanged.Invoke(changeData);
        }

        /// <summary>
        /// Uses the selected slot's program and rationale display string when a callback was
        /// supplied, otherwise clears the label.
        /// </summary>
        private void UpdateSelectedProgramLabel()
        {
            if (onSelectionChanged != null)
            {
                var configuration = selectedProgramData.SlotConfiguration;
                SelectedProgramLabel = programInfoProvider.Value.GetProgramDisplayString(
                    configuration.ProgramValue,
                    configuration.RationaleValue);
            }
            else
            {
                SelectedProgramLabel = null;
            }
        }

        /// <summary>
        /// Walks down from the root along SelectedSubcommand links, unchecking each item and
        /// unlinking it so the next selection starts from an unmarked tree.
        /// </summary>
        private void RemoveSelection()
        {
            var currentCommand = SelectedProgram;
            SelectedProgram = null;
            selectedProgramData = null;
            while (currentCommand != null)
            {
                currentCommand.IsChecked = false;
                if (currentCommand is HierarchicalUICommand hierarchical)
                {
                    currentCommand = hierarchical.SelectedSubcommand;
                    hierarchical.SelectedSubcommand = null;
                }
                else
                {
                    currentCommand = null;
                }
            }
        }

        /// <summary>
        /// Returns the path from a top-level command down to the item with this Id, root first, or
        /// null when no item matches.
        /// </summary>
        private IEnumerable<IUICommand> GetItemChain(string id)
        {
            var stack = new Stack<IUICommand>();
            if (FillItemStack(stack, Programs, id))
            {
                return stack.Reverse();
            }

            return null;
        }

        /// <summary>
        /// Depth-first search: each item is pushed and popped again when neither it nor its subtree
        /// matches, so on success the stack holds exactly the path; the first match in list order
        /// wins.
        /// </summary>
        private static bool FillItemStack(Stack<IUICommand> stack, IEnumerable<IUICommand> items, string id)
        {
            foreach (var item in items)
            {
                stack.Push(item);
                if (item.Id == id)
                {
                    return true;
                }
                else if (item is HierarchicalUICommand hierarchical &&
                         hierarchical.Subcommands != null &&
                         FillItemStack(stack, hierarchical.Subcommands, id))
                {
                    return true;
                }

                stack.Pop();
            }

            return false;
        }

        /// <summary>
        /// Finds the command matching this side's configured slot. For a program shadow-able here,
        /// the side set is both sides when the opposite side runs a program with the same name,
        /// otherwise just this side, so the matching both-sides or single-side command is picked;
        /// for other programs sides stay null.
        /// </summary>
        private ProgramData GetProgramDataWithConfiguration(
            IEnumerable<IUICommand> items, Sideable<SlotConfiguration> slotConfiguration)
        {
            var configuration = slotConfiguration?.Value(side);
            if (configuration == null)
            {
                return null;
            }

            StrictSide[] sides = null;
            if (IsProgramShadowAble(configuration.ProgramValue))
            {
                var shadowConfiguration = slotConfiguration.Value(side.Flip());
                if (shadowConfiguration?.ProgramValue != null && shadowConfiguration.ProgramValue.Name == configuration.ProgramValue.Name)
                {
                    sides = new[] { StrictSide.Left, StrictSide.Right };
                }
                else
                {
                    sides = new[] { side };
                }
            }

            return GetProgramDataWithConfiguration(items, configuration, sides);
        }

        private bool IsProgramShadowAble(ProgramTemplate program)
        {
            // Looks up the config by program name; SingleOrDefault throws if more than one config
            // shares the name, and a null program gives false.
            var config = availablePrograms.SingleOrDefault(p => program != null && p.ProgramValue.Name == program.Name);
            return config != null && config.IsShadowAble && config.PossibleSides.Contains(side.Flip());
        }

        /// <summary>
        /// Returns the first ProgramData in depth-first order whose Matches accepts the
        /// configuration and sides, or null.
        /// </summary>
        private static ProgramData GetProgramDataWithConfiguration(
            IEnumerable<IUICommand> items,
            SlotConfiguration slotConfiguration,
            StrictSide[] sides)
        {
            foreach (var item in items)
            {
                if (item is ProgramData programData && programData.Matches(slotConfiguration, sides))
                {
                    return programData;
                }
                else if (item is HierarchicalUICommand hierarchical)
                {
                    programData = GetProgramDataWithConfiguration(
                        hierarchical.Subcommands, slotConfiguration, sides);
                    if (programData != null)
                    {
                        return programData;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tries each telecoil template name that is not a manual phone template and runs the
        /// matching both-sides command if it is available and executable; since the Ids carry the
        /// program name, this only hits when this program is one of those templates. Otherwise the
        /// first command in sorted order runs, and an empty array does nothing.
        /// </summary>
        private void ExecuteSideableCommand(UICommand[] commands)
        {
            var programNames = programInfoProvider.Value.TelecoilTemplates
                .Except(programInfoProvider.Value.ManualPhoneTemplates);
            foreach (var name in programNames)
            {
                var bothSides = new[] { StrictSide.Left, StrictSide.Right };
                var bothSideId = CreateIdForCommand(name, null, bothSides);
                var command = commands.FirstOrDefault(c => c.Id == bothSideId);
                if (command != null && command.Available && command.CanExecute(null))
                {
                    command.Execute(null);
                    return;
                }
            }

            var commandToExecute = commands.FirstOrDefault();
            if (commandToExecute == null)
            {
                return;
            }

            commandToExecute.Execute(null);
        }
    }
}
