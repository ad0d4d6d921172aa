using System;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppression
{
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions; // the HipcConfiguration extensions of 202 (171 repeats some with the same signatures; this inner import is found first)
    /// <summary>
    /// Represents UI type data corresponding to the <see cref="HipcConfiguration.Microphone"/> setting.
    /// </summary>
    [Export(typeof(BeamFormerPattern), IsSingleton = false)]
    public class BeamFormerPattern : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// Kept lazy and read through Value each time a label key is built.
        /// </summary>
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;

        [ImportingConstructor]
        public BeamFormerPattern(
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(trimmerBasedHierarchicalUIDataSupport)
        {
            this.noiseSuppressionSupport = noiseSuppressionSupport;

            // The label and description keys depend on the variant and are computed once at
            // construction.
            this.Id = "NoiseSuppression.BeamFormerPattern";

            this.LabelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(
                "String.NoiseSuppression",
                "BeamFormerPattern",
                "Label");

            this.DescriptionKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(
                "String.NoiseSuppression",
                "BeamFormerPattern",
                "Description");
        }

        /// <inheritdoc />
        public override string Path => TrimmerPath.CreateBinaural(SystemPart.HearingInstrumentProgram, ProgramSlot.HearingInstrumentSlot1, this.UnitName, this.TrimmerName);

        /// <inheritdoc />
        protected override string UnitName => "NoiseSuppression";

        /// <inheritdoc />
        protected override string TrimmerName => "BeamFormerPattern";

        /// <inheritdoc />
        protected override string UndoRedoFormatKey => "String.UndoRedo.NoiseSuppression.BeamFormerPattern.Format(Value)";

        /// <inheritdoc />
        protected override string GetId(string value) => "BeamFormerPattern." + value;

        /// <inheritdoc />
        protected override string GetValueLabelKey(string value) => this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(
            "String.NoiseSuppression",
            "BeamFormerPattern",
            value + ".Label");

        /// <summary>
        /// This method returns all microphones where the instrument has a dual microphone setup
        /// since a change here affects only that instrument. Changing the microphones only means
        /// a change to HIPC.Microphone
        /// <inheritdoc />
        /// </summary>
        protected override StrictSide[] GetSidesAffectedByUndoRedo(bool coupleWithOtherSide) =>
            this.SelectionSupport.Value.AvailableSides
                .Where(x => this.SelectionSupport.Value.Instruments[x].InstrumentId.Microphone() == "HIPC.Microphone.Dual")
                .ToArray();

        /// <summary>
        /// Factory used to create new instances, since the type is exported as non-singleton.
        /// </summary>
        [ImportingFactory]
        public delegate BeamFormerPattern Factory();
    }
}
