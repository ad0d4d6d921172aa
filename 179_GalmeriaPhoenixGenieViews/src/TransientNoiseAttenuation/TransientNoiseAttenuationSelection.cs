/*
 * Selection item for the binaural transient noise attenuation trimmer in basic fitting, under the
 * CofC program slot. Unlike the bimodal items, whose owner batches prescribed values, its
 * Initialize queries its own trimmer paths and fetches prescribed trimmers for them right after
 * base initialization. Label, id and undo keys are built from fixed prefixes plus the trimmer
 * value. Each prescribed value is marked with the same icon.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;


namespace Galmeria.Phoenix.GenieViews.TransientNoiseAttenuation
{
    [Export(typeof(TransientNoiseAttenuationSelection), IsSingleton = false)]
    public class TransientNoiseAttenuationSelection : TrimmerBasedHierarchicalUIData
    {
        [ImportingConstructor]
        public TransientNoiseAttenuationSelection(Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            Id = "BasicFitting.TransientNoiseAttenuation";
            LabelKey = "String.BasicFitting.TransientNoiseAttenuation.Label";
        }

        public override void Initialize()
        {
            base.Initialize();
            // The binaural Path is expanded into concrete trimmer paths for the current session,
            // and those paths feed GetPrescribedTrimmers directly.
            string[] queriedPaths = TrimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, Path);
            Trimmer[] prescribedTrimmers = TrimmerManager.Value.GetPrescribedTrimmers(FittingSupport.Value.SessionId, queriedPaths);
            // Runs after base.Initialize, so the prescribed value is applied to freshly loaded
            // state.
            SetPrescribedValue(prescribedTrimmers);
        }

        public override string Path
        {
            get
            {
                // CreateBinaural takes no side argument, so this one item is not tied to a side.
                return TrimmerPath.CreateBinaural(SystemPart.BasicFitting, ProgramSlot.CofC, "NoiseReduction", "TransientNoiseAttenuationBinaural");
            }
        }

        protected override string SortingContext
        {
            get { return "BasicFitting.TransientNoiseAttenuation"; }
        }

        protected override string CollectionGraphicKey
        {
            get { return "Automatics.TransientNoiseReduction"; }
        }

        protected override string UnitName
        {
            get { return "NoiseReduction"; }
        }

        protected override string TrimmerName
        {
            get { return "TransientNoiseAttenuationBinaural"; }
        }

        protected override string UndoRedoFormatKey
        {
            get { return "String.UndoRedo.BasicFitting.TransientNoiseAttenuation.Format(Value)"; }
        }

        protected override string GetValueLabelKey(string value)
        {
            // Value "X" gives label key String.BasicFitting.TransientNoiseAttenuation.X; GetId
            // below uses the same prefix without "String.".
            return "String.BasicFitting.TransientNoiseAttenuation." + value;
        }

        protected override string GetId(string value)
        {
            return "BasicFitting.TransientNoiseAttenuation." + value;
        }

        protected override string GetGraphicKey(string value)
        {
            // Returns the same key whatever value is passed.
            return "PrescribedIcon";
        }

        /// <summary>
        /// The factory takes no side, in line with the side-less binaural path.
        /// </summary>
        [ImportingFactory]
        public delegate TransientNoiseAttenuationSelection Factory();
    }
}
