/*
 * Toggle command that switches one side's bimodal frequency-cutoff trimmer between "On" and "Off".
 * Its path is built from the fitting system part, this side, the CofC program slot, the BiModal
 * unit and the trimmer name. The other-side path is the same with the side flipped. Changes go
 * through the base ModifyTrimmer. The exception is when the session's bimodal data is empty and
 * the current value is not the default: then a confirmation opens, and the change happens only in
 * its callback. The command is disabled while frequency lowering is on for this side in CofC.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    [Export(typeof(FrequencyCutoffActive), IsSingleton = false)]
    public class FrequencyCutoffActive : TrimmerBasedToggleCommand
    {
        /// <summary>
        /// These two strings are the trimmer values the base toggles between, and they are also
        /// appended to label keys and ids.
        /// </summary>
        protected override string OnValue { get; } = "On";
        protected override string OffValue { get; } = "Off";

        private readonly Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ISessionManager> sessionManager;

        [ImportingConstructor]
        public FrequencyCutoffActive(
            StrictSide side,
            Lazy<IConfirmationService> confirmationService,
            Lazy<ISessionManager> sessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            this.frequencyLoweringTrimmerHelper = frequencyLoweringTrimmerHelper;
            this.confirmationService = confirmationService;
            this.sessionManager = sessionManager;
            ToggleCommand.LabelKey = "String.Bimodal.Command.FrequencyCutoffActive.Label";
        }

        protected override string TrimmerName
        {
            get { return "FrequencyCutoffActive"; }
        }

        protected override string UnitName
        {
            get { return "BiModal"; }
        }

        public override string Path
        {
            get
            {
                return TrimmerPath.Create(SystemPart.Fitting, Side, ProgramSlot.CofC, UnitName, TrimmerName);
            }
        }

        /// <summary>
        /// Matches Path except for the flipped side; Side is read through .Value here, so it must
        /// be set.
        /// </summary>
        protected override string OtherSidePath
        {
            get { return TrimmerPath.Create(SystemPart.Fitting, Side.Value.Flip(), ProgramSlot.CofC, UnitName, TrimmerName); }
        }

        protected override string UndoRedoFormatKey
        {
            get { return "String.UndoRedo.Format(TrimmerName.TrimmerValue)"; }
        }

        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            // The command label doubles as the trimmer's friendly name; NewValue "On" makes the
            // second key String.Bimodal.Command.FrequencyCutoffActive.On.
            var trimmerFriendlyName = "String.Bimodal.Command.FrequencyCutoffActive.Label";
            return new[] { trimmerFriendlyName, GetValueLabelKey(data.NewValue) };
        }

        protected override string GetValueLabelKey(string value)
        {
            return "String.Bimodal.Command.FrequencyCutoffActive." + value;
        }

        protected override string GetId(string value)
        {
            // For value "Off" the id is FrequencyCutoffActive.Off.
            return TrimmerName + "." + value;
        }

        protected override void ModifyTrimmer(string trimmerPath, string newValue)
        {

            // Both conditions are needed for the confirmation; if either is false, the change is
            // applied at once.
            if (BimodalTrimmerHelper.IsBimodalDataEmpty(FittingSupport.Value.SessionId, sessionManager.Value) &&
                BimodalTrimmerHelper.IsCurrentValueNotDefault(FittingSupport.Value.SessionId, TrimmerManager.Value, trimmerPath, CurrentValue))
            {
                // The change runs only inside the confirmation callback, and Initialize is called
                // right after OpenConfirmation returns to reload this item's state.
                BimodalTrimmerHelper.OpenConfirmation(confirmationService.Value, () => { base.ModifyTrimmer(trimmerPath, newValue); });
                Initialize();
            }
            else
            {
                base.ModifyTrimmer(trimmerPath, newValue);
            }
            
        }

        protected override bool CanExecute()
        {
            // Disabled while frequency lowering is on for this side in the CofC slot, so the two
            // features are not toggled on together from here.
            return !frequencyLoweringTrimmerHelper.Value.IsFrequencyLoweringOn(FittingSupport.Value.SessionId, TrimmerManager.Value, Side, ProgramSlot.CofC);
        }

        [ImportingFactory]
        public delegate FrequencyCutoffActive Factory(StrictSide side);
    }
}
