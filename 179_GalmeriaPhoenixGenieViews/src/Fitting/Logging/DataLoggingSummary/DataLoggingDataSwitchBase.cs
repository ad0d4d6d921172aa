/*
 * Exposes the same data logging on/off trimmer as a toggle command for one side, with Enable as
 * the on state and Disable as the off state. Paths, label keys, IDs and undo text come from a
 * fixed unit name and trimmer name. Turning logging off on an instrument whose generation major is
 * below 6 needs confirmation first. The confirmation is a modal warning with Delete and Cancel
 * when the ExtendedNoticeFormat feature toggle is on, and a Yes/No confirmation otherwise. Only a
 * confirmed or unguarded change reaches the base write; otherwise Initialize runs again.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;

using Syrora.MpConfig;

namespace Galmeria.Phoenix.GenieViews.Fitting.Logging.DataLoggingSummary
{
    [Export(typeof(DataLoggingDataSwitchBase), IsSingleton = false)]
    public class DataLoggingDataSwitchBase : TrimmerBasedToggleCommand
    {
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration;
        private readonly Lazy<IQueryHipcModel> queryHipcModel;

        /// <summary>
        /// Trimmer values behind the toggle's two states. ModifyTrimmer guards only the Disable
        /// value.
        /// </summary>
        protected override string OnValue => "Enable";
        protected override string OffValue => "Disable";

        [ImportingConstructor]
        public DataLoggingDataSwitchBase(
            StrictSide side,
            Lazy<IConfirmationService> confirmationService,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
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
            this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
            this.queryHipcModel = queryHipcModel;
            // The label goes on the inner ToggleCommand, not on this object.
            ToggleCommand.LabelKey = "String.DataLoggingSummary.DataLogging.Title";
        }

        public override string Path => TrimmerPath.Create(SystemPart.Instrument, Side, UnitName, TrimmerName);
        /// <summary>
        /// Throws InvalidOperationException when no side is set; otherwise it is Path with the side
        /// flipped.
        /// </summary>
        protected override string OtherSidePath => Side.HasValue ? TrimmerPath.Create(SystemPart.Instrument, Side.Value.Flip(), UnitName, TrimmerName) : throw new InvalidOperationException("Side is undefined");
        protected override string UndoRedoFormatKey => "String.UndoRedo.DataLoggingSummary." + TrimmerName + ".Format(Value)";
        protected override string UnitName => "DataLoggingAndLearning";
        protected override string GetValueLabelKey(string value) => "String.DataLoggingSummary." + TrimmerName + "." + value + ".Label";
        /// <summary>
        /// Example: GetId("Disable") gives DataLoggingOnOff.Disable, and UndoRedoFormatKey gives
        /// String.UndoRedo.DataLoggingSummary.DataLoggingOnOff.Format(Value).
        /// </summary>
        protected override string GetId(string value) => TrimmerName + "." + value;
        protected override string SortingContext { get { return TrimmerName; } }
        protected override string TrimmerName => "DataLoggingOnOff";

        protected override void ModifyTrimmer(string trimmerPath, string newValue)
        {
            // Set true directly for unguarded changes or by the confirming command. It is read
            // right after the dialog call returns.
            var canModify = false;
            if (newValue == "Disable")
            {
                if (IsGenerationLessThan(6))
                {
                    var changeData = GetTrimmerChangeData(CouplingType, newValue);
                    // Both is used when the change also applies to the other side; otherwise the
                    // key ends with the side's own text.
                    string messageKey = "String.DataLoggingSummary.DisableMemoryWarning.Message." + (changeData.CoupleWithOtherSide ? "Both" : Side.ToString());
                    // The feature toggle only picks the dialog style. Both styles set the same
                    // flag and use the same message key.
                    if (queryFeatureTogglesConfiguration.Value.IsEnabled(FeatureName.ExtendedNoticeFormat))
                    {
                        // Delete is the preferred command and the only one that allows the change.
                        // Cancel leaves the flag false.
                        confirmationService.Value.Builder()
                            .WithTitleAndContent(() => "String.DataLoggingSummary.DataLogging.Confirmation.Header".GetString(), () => messageKey.GetString())
                            .WithSeverity(Severity.Warning)
                            .WithCommands(new[]
                            {
                                new UICommand(() => { canModify = true; }) { Id = "Delete", LabelKey = "String.Common.Command.Delete.Label", IsPreferred = true },
                                new UICommand(() => { }) { Id = "Cancel", LabelKey = "String.Common.Command.ZENTATRA.Cancel.Label" },
                            })
                            .ShowModal();

                    }
                    else
                    {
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
                        // Older dialog style: Yes allows the change and No leaves the flag false.
                        confirmationService.Value.RequestConfirmation(commands, "String.Confirmation.Title.Warning", messageKey, true);
                    }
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
                // Reached when the user declines; the trimmer is not written.
                Initialize();
            }
        }

        private bool IsGenerationLessThan(int majorVersion)
        {
            var instrumentKeys = selectionSupport.Value.Instruments;
            // The left instrument is used when present, otherwise the right.
            var instrumentKey = instrumentKeys.HasLeft ? instrumentKeys.Left : instrumentKeys.Right;
            // With no generation information the major counts as 1, so 1 < 6 holds and the warning
            // is shown. A major of 6 or more skips the warning.
            return (queryHipcModel.Value.GetVersionInformation(instrumentKey.InstrumentId.ToHearingDeviceConfiguration()).Generation?.Major ?? 1) < majorVersion;
        }

        /// <summary>
        /// Creates one instance for a given side.
        /// </summary>
        [ImportingFactory]
        public delegate DataLoggingDataSwitchBase Factory(StrictSide side);
    }
}
