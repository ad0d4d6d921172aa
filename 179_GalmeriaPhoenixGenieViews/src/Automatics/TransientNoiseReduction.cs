/*
 * Presents the transient noise reduction trimmer of the NoiseReduction unit as a hierarchical UI
 * item in the Automatics area. It adds no state or conditions of its own. Initialize sets its
 * identifier and resource keys, and the overrides name the binaural
 * TransientNoiseReductionBinaural trimmer in the common program slot. Availability and enabling
 * are left to the base class.
 */
namespace Galmeria.Phoenix.GenieViews.Automatics
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(TransientNoiseReduction))]
    public class TransientNoiseReduction : TrimmerBasedHierarchicalUIData, IAutomaticsControl
    {
        [ImportingConstructor]
        public TransientNoiseReduction(ITrimmerBasedHierarchicalUIDataSupport trimmerBasedControlSupport)
            : base(trimmerBasedControlSupport)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Id = "Automatics.TransientNoiseReduction";
            LabelKey = "String.Automatics.TransientNoiseReduction.Label";
            DescriptionKey = "String.Automatics.TransientNoiseReduction.Description";
        }

        /// <summary>
        /// Combines the LongMemory system part, the Common slot, UnitName and TrimmerName into one
        /// binaural trimmer path.
        /// </summary>
        public override string Path => TrimmerPath.CreateBinaural(SystemPart.LongMemory, ProgramSlot.Common, UnitName, TrimmerName);
        
        protected override string SortingContext => "Automatics.TransientNoiseReduction";

        protected override string CollectionGraphicKey => "Automatics.TransientNoiseReduction";

        protected override string UnitName => "NoiseReduction";

        protected override string TrimmerName => "TransientNoiseReductionBinaural";

        protected override string UndoRedoFormatKey => "String.UndoRedo.Automatics.TransientNoiseReduction.Format(Value)";

        protected override string GetValueLabelKey(string value)
        {
            // For a value "High" the key is "String.Automatics.TransientNoiseReduction.High", and
            // GetId gives "Automatics.TransientNoiseReduction.High".
            return "String.Automatics.TransientNoiseReduction." + value;
        }

        protected override string GetId(string value)
        {
            return "Automatics.TransientNoiseReduction." + value;
        }

        [ImportingFactory]
        public delegate TransientNoiseReduction Factory();
    }
}
