/*
 * Runs the tinnitus shaping-level validation and the tinnitus volume-control on/off validation as
 * one validation, and returns the trimmer locators both produce.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;

/// <summary>
/// Validation for Tinnitus on off after applying a trimmer change to the program.
/// </summary>
[Export(new[] { typeof(ITrimmersValidation) }, IsSingleton = true)]
class TinnitusOnOffValidationTechnical : ITrimmersValidation
{
    readonly Lazy<ITrimmersValidation> shapingLevelValidation;

    readonly Lazy<ITrimmersValidation> volumeControlValidation;

    public string Name => "TinnitusOnOffValidationTechnical";

    [ImportingConstructor]
    public TinnitusOnOffValidationTechnical([Instance("TinnitusShapingLevelValidation")] Lazy<ITrimmersValidation> shapingLevelValidation,
        [Instance("TinnitusVolumeControlOnOffValidation")] Lazy<ITrimmersValidation>  volumeControlValidation)
    {
        this.shapingLevelValidation = shapingLevelValidation;
        this.volumeControlValidation = volumeControlValidation;
    }

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        // Both validations get the same arguments, with the shaping level called first, and Union
        // drops any locator that both return.
        return shapingLevelValidation.Value.ValidateTrimmers(arguments).Union(volumeControlValidation.Value.ValidateTrimmers(arguments));
    }
}
