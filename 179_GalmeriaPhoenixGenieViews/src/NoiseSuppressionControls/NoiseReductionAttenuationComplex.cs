/*
 * Attenuation selector bound to the complex-mode attenuation trimmer. All behaviour comes from the
 * attenuation base. Only the trimmer name differs, and instances are built through the Factory
 * delegate.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionControls
{
    [Export(typeof(NoiseReductionAttenuationComplex), IsSingleton = false)]
    public class NoiseReductionAttenuationComplex : NoiseReductionAttenuationBase
    {
        [ImportingConstructor]
        public NoiseReductionAttenuationComplex(
            string undoRedoFormat,
            string labelKeyPrefix,
            bool isZentatraEnabled,
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(undoRedoFormat, labelKeyPrefix, isZentatraEnabled, trimmerBasedHierarchicalUIDataSupport, noiseSuppressionSupport)
        {
        }

        /// <summary>
        /// The base constructor reads TrimmerName to build Id and LabelKey before this class's
        /// constructor body runs, so it must stay a constant.
        /// </summary>
        protected override string TrimmerName
        {
            get { return "NoiseReductionAttenuationInComplex"; }
        }

        /// <summary>
        /// Callers pass three values, and the container supplies the remaining constructor
        /// arguments.
        /// </summary>
        [ImportingFactory]
        public delegate NoiseReductionAttenuationComplex Factory(string undoRedoFormat, string labelKeyPrefix, bool isZentatraEnabled);
    }
}
