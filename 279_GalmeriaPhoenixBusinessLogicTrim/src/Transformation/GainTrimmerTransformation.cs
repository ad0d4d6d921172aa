using System.Collections.Concurrent;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
// using Galmeria.Phoenix.BusinessLogic.Hearings;
// using Galmeria.Phoenix.BusinessLogic.HearingConfig;
// using Galmeria.Phoenix.BusinessLogic.HearingData;
// using Galmeria.Phoenix.BusinessLogic.Hearings.SequenceHelpers;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
// using Galmeria.Phoenix.BusinessLogic.ProgramEngine.Program;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.Builder;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.SystemMonitoring;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

/// <summary>
/// Class containing the functionality concerning a gain trimmer.
/// This trimmer class contains the logic in terms of getting and setting
/// the trimmer.
/// </summary>
[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
[method: ImportingConstructor]
internal class GainTrimmerTransformation(
        IQueryVariabilityModel fvmModel,
        IQueryHipcModel hipcModel,
        IVolumeControlLimitCalculator volumeControlLimitCalculator,
        IGainLegalizer gainLegalizer,
        Lazy<IAcousticalTransformation> transformationEngine,
        [Instance(IsOptional = true)] Lazy<ILegalizerEngine>? legalizer,
        [Instance(IsOptional = true)] ILogging<GainTrimmerTransformation>? logging = null) : GainTrimmerTransformationBase(fvmModel, hipcModel, volumeControlLimitCalculator, gainLegalizer, transformationEngine, legalizer, logging)
{
}
