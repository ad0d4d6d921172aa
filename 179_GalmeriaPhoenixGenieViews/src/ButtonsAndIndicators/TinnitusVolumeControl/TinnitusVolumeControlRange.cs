/*
 * Exposes the tinnitus volume control range as a binaural trimmer in the tinnitus prescription
 * data. The unit, trimmer name and undo key are supplied to the shared range base class. The range
 * can only be edited when the base allows it and at least one tinnitus volume control on/off
 * trimmer in the session reads as on.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl
{
    [Export(typeof(TinnitusVolumeControlRange), IsSingleton = false)]
    public class TinnitusVolumeControlRange : VolumeControlRangeBase
    {
        /// <summary>
        /// Path query for the world-level TinnitusVolumeControlOnOff local control. It is built
        /// once per instance and used at check time to find every matching on/off trimmer.
        /// </summary>
        private readonly string vcQuery = Galmeria.Phoenix.Application.BusinessTierFacade.TrimmerPath.Create(Galmeria.Phoenix.BusinessLogic.SystemPart.World, null, "LocalControl", "TinnitusVolumeControlOnOff");

        [ImportingConstructor]
        public TinnitusVolumeControlRange(Lazy<IEventAggregator> eventAggregator, 
                                            Lazy<IProvideFittingSession> provideFittingSession, 
                                            Lazy<ISelectionSupport> selectionSupport, 
                                            Lazy<ITrimmerManager> trimmerManager, 
                                            Lazy<IUndoRedoManager> undoRedoManager)
            : base(eventAggregator, provideFittingSession, selectionSupport, trimmerManager, undoRedoManager)
        {
        }
        
        #region Properties

        public override string Path => TrimmerPath.CreateBinaural(Galmeria.Phoenix.BusinessLogic.SystemPart.CommonFittingFormulaPrescriptionData, "Tinnitus", "VolumeControlRange");

        protected override string UnitName => "Tinnitus";

        protected override string TrimmerName => "VolumeControlRange";

        protected override string UndoRedoKeyPrefix => "String.UndoRedo.TinnitusVolumeControl.VolumeControlRange";
        #endregion Properties

        #region Methods

        /// <summary>
        /// The trimmer lookup runs before the base check, so it happens even when the base already
        /// disables the trimmer. If the base enables the trimmer, a null lookup gives false and an
        /// empty array also gives false. Otherwise Any makes the range editable as soon as one
        /// trimmer is on, so left off with right on still enables it.
        /// </summary>
        protected override bool IsTrimmerEnabled(MatrixTrimmer trimmer)
        {
            var trimmerPath = TrimmerManager.Value.QueryTrimmerPaths(ProvideFittingSession.Value.SessionId, this.vcQuery);
            Trimmer[] volumeControlOn = TrimmerManager.Value.GetTrimmers(ProvideFittingSession.Value.SessionId, trimmerPath);

            if (base.IsTrimmerEnabled(trimmer))
            {
                if (volumeControlOn == null) //Should not happend
                {
                    return false;
                }
                return volumeControlOn.Any(
                    x => Galmeria.Phoenix.Application.BusinessTierFacade.PushButtonTrimmerHelper.ExtractTrimmerValue(x));
            }
            return false;
        }

        #endregion Methods

        #region Delegates

        [ImportingFactory]
        public delegate TinnitusVolumeControlRange Factory();

        #endregion Delegates
    }
}
