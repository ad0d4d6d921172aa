/*
 * Implements INoiseSuppressionControlsFactory by forwarding each call to a container-generated
 * factory delegate. Callers pass only the values that vary per screen, and the container supplies
 * the services. The three selector classes shown here are exported as non-singletons, so each call
 * to their delegate yields a separate control. The noise management toggle always gets the
 * "String.NoiseSuppression" key.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.NoiseSuppression;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionControls
{
    [Export(typeof(INoiseSuppressionControlsFactory), IsSingleton = false)]
    public class NoiseSuppressionControlsFactory : INoiseSuppressionControlsFactory
    {
        /// <summary>
        /// Each delegate takes only the caller-supplied arguments of its type's constructor.
        /// </summary>
        private readonly NoiseReductionAttenuationSimple.Factory noiseReductionAttenuationSimpleFactory;
        private readonly NoiseReductionAttenuationComplex.Factory noiseReductionAttenuationComplexFactory;
        private readonly NoiseReductionTransition.Factory noiseReductionTransitionFactory;
        private readonly NoiseManagementToggle.Factory noiseManagementToggleFactory;
        private readonly BeamFormerPattern.Factory beamFormerPatternFactory;

        [ImportingConstructor]
        public NoiseSuppressionControlsFactory(
            NoiseReductionAttenuationSimple.Factory noiseReductionAttenuationSimpleFactory,
            NoiseReductionAttenuationComplex.Factory noiseReductionAttenuationComplexFactory,
            NoiseReductionTransition.Factory noiseReductionTransitionFactory,
            NoiseManagementToggle.Factory noiseManagementToggleFactory,
            BeamFormerPattern.Factory beamFormerPatternFactory)
        {
            this.noiseReductionAttenuationSimpleFactory = noiseReductionAttenuationSimpleFactory;
            this.noiseReductionAttenuationComplexFactory = noiseReductionAttenuationComplexFactory;
            this.noiseReductionTransitionFactory = noiseReductionTransitionFactory;
            this.noiseManagementToggleFactory = noiseManagementToggleFactory;
            this.beamFormerPatternFactory = beamFormerPatternFactory;
        }

        /// <summary>
        /// The undo format, label prefix and ZENTATRA flag go directly to the delegate.
        /// </summary>
        public NoiseReductionAttenuationSimple CreateNoiseAttenuationSimple(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled)
        {
            return noiseReductionAttenuationSimpleFactory(undoRedoFormat, labelKeyPrefix, isZentatraEnabled);
        }

        public NoiseReductionAttenuationComplex CreateNoiseAttenuationComplex(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled)
        {
            return noiseReductionAttenuationComplexFactory(undoRedoFormat, labelKeyPrefix, isZentatraEnabled);
        }

        public NoiseReductionTransition CreateNoiseReductionTransition(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled, bool shouldCreateTooltipsForItems, bool isAdvancedNext)
        {
            // The tooltip flag fills the shouldCreateToolTipsForItems constructor parameter.
            return noiseReductionTransitionFactory(undoRedoFormat, labelKeyPrefix, isZentatraEnabled, shouldCreateTooltipsForItems, isAdvancedNext);
        }

        public BeamFormerPattern CreateBeamFormerPattern()
        {
            return beamFormerPatternFactory();
        }

        public NoiseManagementToggle CreateNoiseManagementToggle()
        {
            // The key is fixed here. The basic view model calls its own toggle factory with
            // "String.NoiseSuppressionBasic" instead.
            return noiseManagementToggleFactory("String.NoiseSuppression");
        }
    }
}
