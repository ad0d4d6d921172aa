/*
 * A variant of the HCP range transformation in which the requested values replace the stored range
 * rather than being added to it. Its trimmer shows the raw stored [min, max] with no step scaling
 * and no limits. Execute is inherited, so the int truncation, the HCP limit check, the writing of
 * all copies and the related-register update still apply.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using DoubleComparer = Galmeria.Phoenix.DoubleComparer;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class VolumeControlRangeHCPTransformationTechnical : VolumeControlRangeHCPTransformation
    {
        [ImportingConstructor]
        public VolumeControlRangeHCPTransformationTechnical(IQueryVariabilityModel fvmModel,
            IVolumeControlLimitCalculator volumeControlLimitCalculator,
            IGainLegalizer gainLegalizer,
            [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null)
            : base(fvmModel, volumeControlLimitCalculator, gainLegalizer, legalizer)
        {
        }

        public override string Name => nameof(VolumeControlRangeHCPTransformationTechnical);

        /// <summary>
        /// Example: a stored range of (-4, 6) and a request of (-6, 7) give (-6, 7), since the
        /// stored range is ignored.
        /// </summary>
        protected override VolumeRange CalculateNewVolumeRange(VolumeRange currentRange,
            VolumeRange volumeRangeFromArguments)
        {
            return volumeRangeFromArguments;
        }

        public override TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Unlike the base class, no Type register is read, so no step size or HCP limits are
            // shown.
            var valueRange = GetVolumeRange(arguments);

            MatrixTrimmer matrixTrimmer = new MatrixTrimmer
            {
                IsReadOnly = arguments.TrimmerDefinition.Trimmer.IsReadOnly,
                Value = new double[][]
                {
                    new[]
                    {
                        valueRange.MinVolume,
                        valueRange.MaxVolume
                    }
                }
            };
            return new TrimmerState
            {
                MatrixTrimmerValue = matrixTrimmer
            }; 
        }
    }
}
