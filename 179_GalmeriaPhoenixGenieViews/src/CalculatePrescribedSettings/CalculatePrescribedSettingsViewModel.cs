/*
 * Drives a modal dialog where the user picks, for each side, which programs to represcribe, and
 * whether tinnitus and frequency lowering settings are included. Initialize loads the current
 * program configuration and builds one checkable command per program for each side. It records the
 * shadow programs, which cannot be selected directly and instead follow the check state of program
 * 0, and it captures which program slots have tinnitus or frequency lowering on. Each include
 * command can execute only while a checked program has that feature active. On Ok, an undo action
 * is created for the sides with selections, and then the represcription helper runs one
 * ManualTuning case with the chosen options.
 */
namespace Galmeria.Phoenix.GenieViews.CalculatePrescribedSettings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    // using Galmeria.Phoenix.Application.BusinessTierFacadeInterface.DataFitting; // dead using
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.Tinnitus;

    /// <summary>
    /// The CalculatePrescribedSettings view-model used to retrieve user input before
    /// calculating prescribed settings.
    /// </summary>
    [Export(new Type[] { typeof(CalculatePrescribedSettingsViewModel) }, IsSingleton = false)]
    public class CalculatePrescribedSettingsViewModel : PhoenixViewModelBase
    {
        // The services are wrapped in Lazy and read through Value, so none is resolved until
        // Initialize or a command first uses it.
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        // Invoked once in Initialize with a null argument to build DefaultReprescriptionHelper.
        private readonly ReprescriptionHelper.Factory represcriptionHelperFactory;

        // Holds, per side, the program indexes whose check state is copied from program 0.
        // InitializeShadowPrograms fills it, CanSelectProgram and Update read it, and it starts
        // empty on both sides.
        private readonly Sideable<List<Int32>> shadowPrograms = new Sideable<List<int>>
        {
            Left = new List<int>(),
            Right = new List<int>()
        };

        // Assigned in Initialize before anything reads it; a side's value may be null, which the
        // ?. checks below turn into an empty program list for that side.
        private Sideable<InstrumentPrograms> programConfiguration;
        // A single array shared by both sides, so a tinnitus slot matches the same program index
        // on left and right; it stays empty when tinnitus is off.
        private ProgramSlot[] programsWithTinnitusOn = Array.Empty<ProgramSlot>();
        // Per-side slots with frequency lowering on; both sides stay empty unless the helper
        // reports the feature on in Initialize.
        private Sideable<ProgramSlot[]> programsWithFrequencyLoweringOn = new Sideable<ProgramSlot[]>
        {
            Left = Array.Empty<ProgramSlot>(),
            Right = Array.Empty<ProgramSlot>()
        };

        // Set once in Initialize and read by the include commands' CanExecute methods, which
        // return false early when the flag is false.
        private Boolean isTinnitusOptionAvailable;
        private Boolean isFrequencyLoweringOptionAvailable;

        /// <summary>Initializes a new instance of the CalculatePrescribedSettingsViewModel class.</summary>
        /// <param name="undoRedoManager">Application's undo/redo manager.</param>
        /// <param name="programManager">Application's program manager.</param>
        /// <param name="tinnitusSupport">Tinnitus support.</param>
        /// <param name="trimmerManager">Application's trimmer manager.</param>
        /// <param name="viewModelSupport">Helper for base view functionallity.</param>
        /// <param name="frequencyLoweringTrimmerHelper">Frequency Lowering helper.</param>
        /// <param name="programInfoProvider">The provider used to get Instrument Programs.</param>
        /// <param name="represcriptionHelperFactory">Represcription helper factory.</param>
        [ImportingConstructor]
        public CalculatePrescribedSettingsViewModel(
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ITrimmerManager> trimmerManager,
            IViewModelSupport viewModelSupport,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<IProgramInfoProvider> programInfoProvider,
            ReprescriptionHelper.Factory represcriptionHelperFactory)
            : base(viewModelSupport)
        {
            // Only stores the dependencies; no Lazy value is read here.
            this.undoRedoManager = undoRedoManager;
            this.programManager = programManager;
            this.tinnitusSupport = tinnitusSupport;
            this.trimmerManager = trimmerManager;
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            this.programInfoProvider = programInfoProvider;
            this.represcriptionHelperFactory = represcriptionHelperFactory;
        }

        /// <summary>Gets a collection of programs for left side.</summary>
        public UICommandCollection LeftPrograms { get; } = new UICommandCollection();

        /// <summary>Gets a collection of programs for right side.</summary>
        public UICommandCollection RightPrograms { get; } = new UICommandCollection();

        /// <summary>Gets a command to include Tinnitus prescription.</summary>
        public UICommand IncludeTinnitusPrescriptionCommand { get; private set; }

        /// <summary>Gets a command to include Frequency Lowering prescription.</summary>
        public UICommand IncludeFrequencyLoweringPrescriptionCommand { get; private set; }

        /// <summary>Gets additional Tinnitus Information.</summary>
        public UICollection<UIDataItem> AdditionalInfo { get; private set; }

        /// <summary>Gets default represcription helper.</summary>
        protected ReprescriptionHelper DefaultReprescriptionHelper { get; private set; }

        /// <inheritdoc />
        public override void Initialize()
        {
            // The order below matters: configuration before program commands and shadow indexes,
            // feature flags before the include commands, and Update last once both program
            // collections and shadow lists exist.
            base.Initialize();

            // The helper is kept for Represcribe.
            this.DefaultReprescriptionHelper = this.represcriptionHelperFactory(null);
            this.programConfiguration = this.programManager.Value.GetCurrentConfiguration(this.ActiveFittingSessionId);
            // GetPrograms reads programConfiguration, so this must follow the configuration load.
            this.LeftPrograms.Reset(this.GetPrograms(StrictSide.Left));
            this.RightPrograms.Reset(this.GetPrograms(StrictSide.Right));

            this.InitializeShadowPrograms();
            // When tinnitus is off, programsWithTinnitusOn keeps its empty default.
            this.isTinnitusOptionAvailable = this.tinnitusSupport.Value.IsTinnitusOn(this.ActiveFittingSessionId);
            if (this.isTinnitusOptionAvailable)
            {
                this.programsWithTinnitusOn = this.tinnitusSupport.Value.GetActiveTinnitusProgramSlots(this.ActiveFittingSessionId).ToArray();
            }

            this.IncludeTinnitusPrescriptionCommand = this.GetIncludeTinnitusPrescriptionCommand();

            // Both trailing arguments are passed as null here.
            this.isFrequencyLoweringOptionAvailable = this.frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(
                this.ActiveFittingSessionId, this.trimmerManager.Value, null, null);
            if (this.isFrequencyLoweringOptionAvailable)
            {
                this.programsWithFrequencyLoweringOn =
                    this.frequencyLoweringTrimmerHelper.Value.GetFrequencyLoweringProgramSlots(
                        this.ActiveFittingSessionId, this.trimmerManager.Value);
            }

            this.IncludeFrequencyLoweringPrescriptionCommand = this.GetIncludeFrequencyLoweringPrescriptionCommand();
            // Brings every shadow program's check state in line with program 0 before the dialog
            // is shown.
            this.Update();
        }

        /// <inheritdoc/>
        protected override void AddCommands()
        {
            base.AddCommands();

            // The Help command runs the shared OpenHelp command and is placed on the left.
            this.Commands.Add(
                new UICommand(this.GetCommand("OpenHelp"))
                {
                    Id = "Help",
                    Alignment = ButtonAlignment.Left,
                    LabelKey = "String.Common.Command.Help.Label"
                });
            this.Commands.Add(
                new UICommand(this.ExecuteCancel)
                {
                    Id = "Cancel",
                    LabelKey = "String.CalculatePrescribedSettings.Cancel.Label"
                });
            // Ok is the preferred command and executes only while CanExecuteOk finds a checked
            // program; its graphic is set only when the FineTuningAssistant feature is enabled.
            this.Commands.Add(
                new UICommand(this.ExecuteOk, this.CanExecuteOk)
                {
                    Id = "Ok",
                    IsPreferred = true,
                    LabelKey = "String.CalculatePrescribedSettings.Recalculate.Label",
                    GraphicKey = this.IsFeatureEnabled(FeatureName.FineTuningAssistant) ? "CalculatePrescribedSettings" : null,
                });
        }

        /// <summary>Gets the help ID.</summary>
        /// <value>The help ID.</value>
        public override string HelpId
        {
            get { return "Help.44_MenuGenie_ReprescribeSettings"; }
        }

        // Builds one command per program of the side. Checking a command runs Update, which keeps
        // shadow programs synced with program 0. With four left programs, the ids are
        // CalculatePrescribedSettings.Left.Program.0 through .3.
        private UICommandCollection GetPrograms(StrictSide side)
        {
            List<UICommand> commands = new List<UICommand>();
            // If the side's configuration is null, the comparison with a null length is false, so
            // no commands are built.
            for (int i = 0; i < this.programConfiguration.Value(side)?.Programs.Length; i++)
            {
                // Copies the loop variable so each lambda captures its own index; the for variable
                // is shared across iterations and would read as the final count.
                var index = i;
                var command = new UICommand(this.Update, () => this.CanSelectProgram(side, index))
                {
                    Id = $"CalculatePrescribedSettings.{side}.Program.{index}"
                };
                var set = this.programConfiguration.Value(side).Programs[index];
                var slot = index.ToProgramSlot();
                // The label is computed through a delegate from the program value and rationale
                // captured for this slot.
                command.SetResourceLabelDelegate(() =>
                    this.programInfoProvider.Value.GetProgramDisplayString(
                        slot,
                        set.ProgramValue,
                        set.RationaleValue,
                        null));
                commands.Add(command);
            }

            return new UICommandCollection(commands);
        }

        // Scans each side for programs flagged IsShadow, starting at index 1 so program 0 is never
        // a shadow. For example, programs 0 to 3 with only 2 flagged give the list [2]. A null
        // side configuration yields an empty list.
        private void InitializeShadowPrograms()
        {
            foreach (var side in this.programConfiguration.StrictSides())
            {
                var sideConfiguration = this.programConfiguration.Value(side);
                var sidePrograms = new List<int>();
                for (int i = 1; i < sideConfiguration?.Programs.Length; i++)
                {
                    if (sideConfiguration.Programs[i].ProgramValue.IsShadow)
                    {
                        sidePrograms.Add(i);
                    }
                }

                this.shadowPrograms.Assign(side, sidePrograms);
            }
        }

        // Shadow indexes can never be selected directly; every other index can.
        private Boolean CanSelectProgram(StrictSide side, int programIndex)
        {
            return !this.shadowPrograms.Value(side).Contains(programIndex);
        }

        // For each shadow index, copies program 0's IsChecked onto it. A shadow list is non-empty
        // only when the side has at least two programs, so programs[0] exists whenever the inner
        // loop runs. For example, with left shadows [2] and program 0 checked, program 2 becomes
        // checked.
        private void Update()
        {
            foreach (var side in this.programConfiguration.StrictSides())
            {
                var programs = side == StrictSide.Left ? this.LeftPrograms : this.RightPrograms;
                foreach (var index in this.shadowPrograms.Value(side))
                {
                    programs[index].IsChecked = programs[0].IsChecked;
                }
            }
        }

        // Used by CanExecuteOk; true as soon as one program on either side is checked.
        private Boolean HasAnyProgramSelected()
        {
            return this.LeftPrograms.Any(command => command.IsChecked)
                   || this.RightPrograms.Any(command => command.IsChecked);
        }

        // Checking the command runs Update; the third delegate exposes isTinnitusOptionAvailable.
        private UICommand GetIncludeTinnitusPrescriptionCommand()
        {
            return new UICommand(
                this.Update,
                this.CanExecuteIncludeTinnitusPrescription,
                () => this.isTinnitusOptionAvailable)
            {
                Id = "IncludeTinnitusPrescription",
                LabelKey = "String.CalculatePrescribedSettings.IncludeTinnitusPrescriptionCommand.Label"
            };
        }

        // True when any checked program, on either side, sits at a position whose slot is in the
        // shared tinnitus list. The slot comes from the program's position in its collection.
        private Boolean CanExecuteIncludeTinnitusPrescription()
        {
            if (!this.isTinnitusOptionAvailable)
            {
                return false;
            }

            if (this.LeftPrograms.Any())
            {
                foreach (var program in this.LeftPrograms)
                {
                    if (program.IsChecked && this.programsWithTinnitusOn.Contains(this.LeftPrograms.IndexOf(program).ToProgramSlot()))
                    {
                        return true;
                    }
                }
            }

            if (this.RightPrograms.Any())
            {
                foreach (var program in this.RightPrograms)
                {
                    if (program.IsChecked && this.programsWithTinnitusOn.Contains(this.RightPrograms.IndexOf(program).ToProgramSlot()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // Built like the tinnitus command, with the frequency lowering flag as the third delegate.
        private UICommand GetIncludeFrequencyLoweringPrescriptionCommand()
        {
            return new UICommand(
                this.Update,
                this.CanExecuteIncludeFrequencyLoweringPrescription,
                () => this.isFrequencyLoweringOptionAvailable)
            {
                Id = "IncludeFrequencyLoweringPrescription",
                LabelKey = "String.CalculatePrescribedSettings.IncludeFrequencyLoweringPrescriptionCommand.Label"
            };
        }

        // Checks left first, then right, and returns true on the first side with a checked program
        // whose slot has frequency lowering on.
        private Boolean CanExecuteIncludeFrequencyLoweringPrescription()
        {
            if (!this.isFrequencyLoweringOptionAvailable)
            {
                return false;
            }

            if (this.IsProgramWithFrequencyLoweringAvailable(this.LeftPrograms, StrictSide.Left))
            {
                return true;
            }

            if (this.IsProgramWithFrequencyLoweringAvailable(this.RightPrograms, StrictSide.Right))
            {
                return true;
            }

            return false;
        }

        // Unlike tinnitus, the slot is looked up in the list for the given side only.
        private Boolean IsProgramWithFrequencyLoweringAvailable(UICommandCollection collection, StrictSide side)
        {
            return collection.Any(program => program.IsChecked &&
                                             this.programsWithFrequencyLoweringOn.Value(side)
                                                 .Contains(collection.IndexOf(program).ToProgramSlot()));
        }

        // Sets the dialog result, then creates the undo action, and then runs the represcription.
        private void ExecuteOk()
        {
            this.DialogResult = true;
            this.CreateUndoAction(this.LeftPrograms, this.RightPrograms);
            this.Represcribe();
        }

        private void Represcribe()
        {
            var selectedLeft = this.GetSelectedPrograms(this.LeftPrograms).ToArray();
            var selectedRight = this.GetSelectedPrograms(this.RightPrograms).ToArray();
            // A side with no checked program is passed as null rather than an empty array. With
            // left programs 0 and 2 checked and none on the right, Left holds those two slots and
            // Right is null.
            var options = new Sideable<ProgramSlot[]>
            {
                Left = selectedLeft.Any() ? selectedLeft : null,
                Right = selectedRight.Any() ? selectedRight : null
            };

            if (options.Any(x => x.Any()))
            {
                // One ManualTuning case covers both sides.
                this.DefaultReprescriptionHelper.Represcribe(
                    this.ActiveFittingSessionId,
                    new ReprescriptionCases
                    {
                        Represcriptions = new[]
                        {
                            new ReprescriptionCase(
                                ReprescriptionCause.ManualTuning,
                                options),
                        },
                    },
                    false,
                    this.GetReprescriptionOptions());
            }
        }

        // An include box counts only if its CanExecute still holds. If tinnitus is checked but the
        // only tinnitus program was unchecked, ReprescribeTinnitus is false.
        private ReprescriptionOptions GetReprescriptionOptions()
        {
            var isFreqLoweringSelected = this.CanExecuteIncludeFrequencyLoweringPrescription() &&
                                 this.IncludeFrequencyLoweringPrescriptionCommand.IsChecked;
            var isTinnitusSelected = this.CanExecuteIncludeTinnitusPrescription() &&
                          this.IncludeTinnitusPrescriptionCommand.IsChecked;
            return new ReprescriptionOptions
            {
                ReprescribeTinnitus = isTinnitusSelected,
                ReprescribeFrequencyLowering = isFreqLoweringSelected,
            };
        }

        private Boolean CanExecuteOk()
        {
            return this.HasAnyProgramSelected();
        }

        private void ExecuteCancel()
        {
            this.DialogResult = false;
        }

        // Lazily yields the slot of each checked position; positions map to slots by index.
        private IEnumerable<ProgramSlot> GetSelectedPrograms(UICommandCollection programs)
        {
            for (var i = 0; i < programs.Count; i++)
            {
                if (programs[i].IsChecked)
                {
                    yield return i.ToProgramSlot();
                }
            }
        }

        // Collects the sides with at least one checked program and names the undo action from
        // them. When neither side has a selection, no undo action is created.
        private void CreateUndoAction(UICommandCollection leftPrograms, UICommandCollection rightPrograms)
        {
            List<StrictSide> sides = new List<StrictSide>();
            if (this.GetSelectedPrograms(leftPrograms).Any())
            {
                sides.Add(StrictSide.Left);
            }

            if (this.GetSelectedPrograms(rightPrograms).Any())
            {
                sides.Add(StrictSide.Right);
            }

            if (sides.Count > 0)
            {
                var actionName = UndoRedoActionHelper.GetUndoRedoActionName("String.UndoRedo.ReprescribedSettings", sides.ToArray());
                this.undoRedoManager.Value.CreateUndoAction(this.ActiveFittingSessionId, actionName);
            }
        }
    }
}
