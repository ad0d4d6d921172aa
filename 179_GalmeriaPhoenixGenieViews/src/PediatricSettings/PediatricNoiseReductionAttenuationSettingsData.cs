/*
 * Noise reduction attenuation setting that keeps the availability rule of
 * PediatricNoiseReductionSettingsData, so noise reduction must be active for its trimmers to be
 * shown. It passes its possibly-null side straight through to that base. On top of this it narrows
 * when a trimmer can be edited, so an attenuation trimmer can be visible but disabled.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    [Export(typeof(PediatricNoiseReductionAttenuationSettingsData), IsSingleton = false)]
    public class PediatricNoiseReductionAttenuationSettingsData : PediatricNoiseReductionSettingsData
    {
        [ImportingConstructor]
        public PediatricNoiseReductionAttenuationSettingsData(
            string trimmerName,
            StrictSide? side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(trimmerName, side, trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator,
                fittingSupport, selectionSupport, sortingService, noiseSuppressionSupport)
        {
        }

        [ImportingFactory]
        public delegate PediatricNoiseReductionAttenuationSettingsData Factory(string trimmerName, StrictSide? side);

        /// <summary>
        /// Enabled only if the base allows it, noise reduction is on in the current session, and
        /// the trimmer offers at least two possible values. With a single possible value there is
        /// nothing to choose, so the control stays disabled.
        /// </summary>
        protected override bool IsTrimmerEnabled(Trimmer trimmer)
        {
            return base.IsTrimmerEnabled(trimmer)
                && NoiseSuppressionTrimmerHelper.IsNoiseReductionOn(FittingSupport.Value.SessionId, TrimmerManager.Value)
                && trimmer.PossibleValues.Length > 1;
        }
    }
}
