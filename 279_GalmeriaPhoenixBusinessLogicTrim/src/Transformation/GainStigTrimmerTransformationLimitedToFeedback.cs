using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
// using Galmeria.Phoenix.BusinessLogic.Hearings;
// using Galmeria.Phoenix.BusinessLogic.Hearings.SequenceHelpers;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.HearingData;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

/// <summary>
/// Class containing the implementation of a gain trimmer that limits max limit to feedback limit from AT.
/// This trimmer class contains the logic in terms of getting and setting
/// the trimmer.
/// </summary>
[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
[method: ImportingConstructor]
internal class GainStigTrimmerTransformationLimitedToFeedback(
    IVolumeControlLimitCalculator volumeControlLimitCalculator,
    IGainLegalizer gainLegalizer,
    IQueryVariabilityModel fvmModel,
    Lazy<ILegalizerEngine> legalizer,
    [Instance(IsOptional = true)] ILogging<GainStigTrimmerTransformationLimitedToFeedback>? logging = null) : GainStigTrimmerTransformationBase(volumeControlLimitCalculator, gainLegalizer, fvmModel, legalizer, logging)
{
    /// <summary>
    /// Gets the name of the class.
    /// </summary>
    /// <value>
    /// The name of the class (e.g. "SimpleStigTrimmerTransformation").
    /// </value>
    public override string Name
    {
        // This class only renames itself and sets UseFeedbackLimitAsMaxLimit to true. The shown
        // trimmer and volume control logic is inherited unchanged. The only effect is that the
        // displayed max and min limits and the gain legalization also respect the feedback limit,
        // while the volume control limits use the feedback-limited set in both variants.
        get { return "GainStigTrimmerTransformationLimitedToFeedback"; }
    }

    /// <summary>
    ///  Property to indicate whether to use feedback limit also for max limit.
    /// Should be overridden if max limit must use feedback limit also (in the fitting).
    /// </summary>
    protected override bool UseFeedbackLimitAsMaxLimit { get { return true; } }

}
