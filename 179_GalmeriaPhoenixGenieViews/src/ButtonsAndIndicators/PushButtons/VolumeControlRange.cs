/*
 * View model for the volume control range, bound to the binaural HP trimmer
 * VolumeControl/VolumeControlRangeHCP, with value editing and undo/redo handled by
 * VolumeControlRangeBase. After initialization and after every value change, it queries the
 * VolumeControlLimitThreshold trimmers of the session. It then builds an info text naming the
 * programs whose limit is below the current UpperValue.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    [Export(typeof(VolumeControlRange))]
    public class VolumeControlRange : VolumeControlRangeBase
    {
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        public bool ShowProgramInfoText
        {
            get => GetBackingValue<bool>(nameof(ShowProgramInfoText));
            private set => SetBackingValue(value, nameof(ShowProgramInfoText));
        }

        public string ProgramInfoText
        {
            get => GetBackingValue<string>(nameof(ProgramInfoText));
            private set => SetBackingValue(value, nameof(ProgramInfoText));
        }

        /// <summary>
        /// Built once per instance and reused as the query for all matching limit-threshold paths,
        /// whose program segment is read later.
        /// </summary>
        private readonly string volumeControlLimitThresholdQuery = TrimmerPath.CreateBinaural(Galmeria.Phoenix.BusinessLogic.SystemPart.Hp, "VolumeControl", "VolumeControlLimitThreshold");

        [ImportingConstructor]
        public VolumeControlRange(
               Lazy<IEventAggregator> eventAggregator
             , Lazy<IProvideFittingSession> provideFittingSession
             , Lazy<ISelectionSupport> selectionSupport
             , Lazy<ITrimmerManager> trimmerManager
             , Lazy<BusinessLogic.UndoRedoManager.IUndoRedoManager> undoRedoManager
             , Lazy<IProgramInfoProvider> programInfoProvider
            )
            : base(eventAggregator, provideFittingSession, selectionSupport, trimmerManager, undoRedoManager)
        {
            this.programInfoProvider = programInfoProvider;
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // The base handling runs first, so the info text is recomputed against the value it
            // has just applied.
            UpdateProgramInfoText();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Runs after base initialization, so the first info text is computed once the base has
            // set up its state.
            UpdateProgramInfoText();
        }

        public override string Path => TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.Hp, UnitName, TrimmerName);

        protected override string UnitName => "VolumeControl";

        protected override string TrimmerName => "VolumeControlRangeHCP";

        protected override string UndoRedoKeyPrefix => "String.UndoRedo.PushButtons.VolumeControlRange";

        [LanguageChangeAware]
        private void UpdateProgramInfoText()
        {
            var sessionId = ProvideFittingSession.Value.SessionId;
            var volumeControlLimitPathMatrix = TrimmerManager.Value.QueryTrimmerPaths(sessionId, volumeControlLimitThresholdQuery);

            // Only element [0][0] of each matrix trimmer is compared, and the comparison is
            // strict: a limit equal to UpperValue does not count. The program segment of each path
            // is parsed as a ProgramSlot name, and Enum.Parse throws if it is not one. The
            // programs are then sorted by enum value.
            var programsBelowLimit = TrimmerManager.Value
                                          .GetMatrixTrimmers(sessionId, volumeControlLimitPathMatrix)
                                          .Where(trimmer => trimmer.Value[0][0] < UpperValue)
                                          .Select(trimmer => (ProgramSlot)Enum.Parse(typeof(ProgramSlot), TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Program)))
                                          .OrderBy(program => program)
                                          .ToArray();

            // Reports whether at least one program has its limit below the current range.
            ShowProgramInfoText = programsBelowLimit.Any();

            // When no program qualifies, only the flag is cleared; ProgramInfoText keeps its last
            // value and is just hidden.
            if (ShowProgramInfoText)
            {
                ProgramInfoText = programInfoProvider.Value.GetProgramsDisplayString(programsBelowLimit, "String.PushButtons.VolumeControl.Info");
            }
        }

        [ImportingFactory]
        public delegate VolumeControlRange Factory();
    }
}
