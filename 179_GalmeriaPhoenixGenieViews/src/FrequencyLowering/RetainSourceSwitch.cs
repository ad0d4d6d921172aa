/*
 * Retain-source toggle for one ear, built on RetainSourceSwitchBase. It caches whether frequency
 * lowering is on for its side. The command can execute only when that cached flag and the base
 * IsEnabled are both true. Initialize fills the cache from the user program slot. After each
 * trimmer change it is recomputed from the active program.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FrequencyLowering
{
    [Export]
    public class RetainSourceSwitch : RetainSourceSwitchBase
    {
        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;

        /// <summary>
        /// Stays false until Initialize runs, so CanExecute returns false before then.
        /// </summary>
        private Boolean isFrequencyLoweringEnabled;

        [ImportingConstructor]
        public RetainSourceSwitch(StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(side, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, frequencyLoweringTrimmerHelper)
        {
            // The label key is set at construction, before Initialize runs.
            ToggleCommand.LabelKey = "String.FrequencyLowering.RetainSource";
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Base initialization runs first; the flag is then read for the User program slot of
            // the current session.
            isFrequencyLoweringEnabled = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId,
                                                                                                      TrimmerManager.Value, Side,
                                                                                                      ProgramSlot.User);
        }

        protected override String UndoRedoFormatKey
        {
            get { return "String.UndoRedo.Format(TrimmerName.TrimmerValue)"; }
        }

        protected override Boolean CanExecute()
        {
            return isFrequencyLoweringEnabled && IsEnabled;
        }

        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            // The active program comes from the fitting session carried by the event.
            var activeProgram = ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId);
            isFrequencyLoweringEnabled = frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId,
                                                                                                      TrimmerManager.Value, Side,
                                                                                                      activeProgram);
        }

        protected override String GetValueLabelKey(String value)
        {
            // Returns two comma-separated keys: one built from the trimmer name, and one from the
            // enable command's value family. For example, value V gives
            // "String.FrequencyLowering.Command.FrequencyLoweringEnable.V" as the second key.
            return $"String.FrequencyLowering.{TrimmerName},String.FrequencyLowering.Command.FrequencyLoweringEnable.{value}";
        }

        /// <summary>
        /// Side is the only runtime argument; composition supplies the remaining constructor
        /// parameters.
        /// </summary>
        [ImportingFactory]
        public delegate RetainSourceSwitch Factory(StrictSide side);
    }
}
