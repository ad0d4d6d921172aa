/*
 * Attenuation selector bound to the simple-mode attenuation trimmer. It inherits everything except
 * the trimmer name and is created through its Factory delegate.
 */
using System;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionControls
{
    [Export(typeof(NoiseReductionAttenuationSimple), IsSingleton = false)]
    public class NoiseReductionAttenuationSimple : NoiseReductionAttenuationBase
    {
        [ImportingConstructor]
        public NoiseReductionAttenuationSimple(
            string undoRedoFormat,
            string labelKeyPrefix,
            bool isZentatraEnabled,
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(undoRedoFormat, labelKeyPrefix, isZentatraEnabled, trimmerBasedHierarchicalUIDataSupport, noiseSuppressionSupport)
        {
        }

        /// <summary>
        /// The base constructor reads this during construction to set Id and LabelKey, so it must
        /// not depend on instance fields.
        /// </summary>
        protected override string TrimmerName
        {
            get { return "NoiseReductionAttenuationInSimple"; }
        }

        /// <summary>
        /// Only the three leading constructor arguments come from the caller. The container fills
        /// in the support services.
        /// </summary>
        [ImportingFactory]
        public delegate NoiseReductionAttenuationSimple Factory(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled);
    }
}
