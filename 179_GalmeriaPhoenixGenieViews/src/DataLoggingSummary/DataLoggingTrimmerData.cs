/*
 * Binds the instrument's data logging on/off trimmer for one side to hierarchical UI data,
 * building its path, label keys, IDs and undo text from a fixed unit name and trimmer name.
 * Switching to Disable on an instrument whose generation major is below 6 first shows a Yes/No
 * warning. The warning's message depends on whether the change is coupled to the other side. Other
 * changes go straight to the base write. A refused change leaves the trimmer untouched and runs
 * Initialize again.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.DataLogging;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;

using Syrora.MpConfig;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSummary
{
    [Export(typeof(DataLoggingTrimmerData), IsSingleton = false)]
    public class DataLoggingTrimmerData : TrimmerBasedHierarchicalUIData
	{
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IQueryHipcModel> queryHipcModel;

        [ImportingConstructor]
        public DataLoggingTrimmerData(
            StrictSide side,
            Lazy<IConfirmationService> confirmationService,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IQueryHipcModel> queryHipcModel)
            : base(
                   trimmerManager,
                   undoRedoManager,
                   programManager,
                   sideCouplingManager,
                   eventAggregator,
                   fittingSupport,
                   selectionSupport,
                   sortingService,
                   side)
        {
            this.confirmationService = confirmationService;
            this.selectionSupport = selectionSupport;
            this.queryHipcModel = queryHipcModel;
            LabelKey = "String.DataLoggingSummary.Command.SetLogging.Label";
        }

        public override string Path => TrimmerPath.Create(SystemPart.Instrument, Side, UnitName, TrimmerName);
        /// <summary>
        /// Needs a defined side: it is Path with the side flipped, and reading it with no side
        /// throws InvalidOperationException.
        /// </summary>
        protected override string OtherSidePath => Side.HasValue ? TrimmerPath.Create(SystemPart.Instrument, Side.Value.Flip(), UnitName, TrimmerName) : throw new InvalidOperationException("Side is undefined");
        protected override string UndoRedoFormatKey => "String.UndoRedo.DataLoggingSummary." + TrimmerName + ".Format(Value)";
        protected override string UnitName => "DataLoggingAndLearning";
        /// <summary>
        /// Example: GetValueLabelKey("Disable") gives
        /// String.DataLoggingSummary.DataLoggingOnOff.Disable.Label, and GetId("Enable") gives
        /// DataLoggingOnOff.Enable.
        /// </summary>
        protected override string GetValueLabelKey(string value) => "String.DataLoggingSummary." + TrimmerName + "." + value + ".Label";
        protected override string GetId(string value) => TrimmerName + "." + value;
        protected override string SortingContext { get { return TrimmerName; } }
        protected override string TrimmerName => "DataLoggingOnOff";

        protected override void ModifyTrimmer(string trimmerPath, string newValue)
        {
            // Starts false and becomes true either directly or through the Yes command. It is read
            // after the confirmation call has returned, so only a Yes run during that call allows
            // the write.
            var canModify = false;
            if (newValue == "Disable")
            {
                if (IsGenerationLessThan(6))
                {
                    var changeData = GetTrimmerChangeData(CouplingType, newValue);
                    // Coupled changes use the Both message; otherwise the key ends with the side's
                    // own text.
                    string messageKey = "String.DataLoggingSummary.DisableMemoryWarning.Message." + (changeData.CoupleWithOtherSide ? "Both" : Side.ToString());
                    var commands = new Dictionary<string, Action>
                    {
                        {"Yes", () =>
                        {
                            canModify = true;
                        }
                        },
                        {"No", () =>
                        {
                        }
                        },
                    };
                    confirmationService.Value.RequestConfirmation(commands, "String.Confirmation.Title.Warning", messageKey, true);
                }
                else
                {
                    canModify = true;
                }
            }
            else
            {
                canModify = true;
            }

            if (canModify)
            {
                base.ModifyTrimmer(trimmerPath, newValue);
            }
            else
            {
                // Reached when No is chosen or the confirmation returns without running Yes.
                Initialize();
            }
        }

        private bool IsGenerationLessThan(int majorVersion)
        {
            // Uses the left instrument when one is selected, otherwise the right, and only that
            // instrument's version decides the check.
            var instrumentKeys = selectionSupport.Value.Instruments;
            var instrumentKey = instrumentKeys.HasLeft ? instrumentKeys.Left : instrumentKeys.Right;
            // A missing generation counts as major 1, so with majorVersion 6 it is treated as
            // lower. A major of 5 returns true and a major of 6 returns false.
            return (queryHipcModel.Value.GetVersionInformation(instrumentKey.InstrumentId.ToHearingDeviceConfiguration()).Generation?.Major ?? 1) < majorVersion;
        }

        /// <summary>
        /// Creates one instance for a given side.
        /// </summary>
        [ImportingFactory]
        public delegate DataLoggingTrimmerData Factory(StrictSide side);
		}
	}
