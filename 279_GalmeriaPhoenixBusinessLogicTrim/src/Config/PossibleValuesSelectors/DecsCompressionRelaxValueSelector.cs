/*
 * Builds possible values from two variability lookups. The value set is chosen by the last segment
 * of the instrument's FVM.DynamicEnvironmentCompression variant. When that variant is null, the
 * config's default set id is used and an error is logged. The set is then narrowed to the values
 * the changed program's template lists under PTM.DECSCompressionRelax. When the template lists
 * none, the whole set is returned.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
internal class DecsCompressionRelaxValueSelector : IPossibleStringValuesSelector, ILoggable
{
    private const string PTMVariation = "PTM.DECSCompressionRelax";

    private readonly IQueryVariabilityModel queryVariabilityModel;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public DecsCompressionRelaxValueSelector(IQueryVariabilityModel queryVariabilityModel, [Instance(IsOptional = true)] ILogging<DecsCompressionRelaxValueSelector> logging = null)
    {
        this.queryVariabilityModel = queryVariabilityModel;
        Logging = logging;
    }

    public string Name => "DecsCompressionRelaxValueSelector";

    public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        var deviceConfiguration = arguments.Instrument.ToHearingDeviceConfiguration();
        var configName = config.DefaultStringValuesSetId;
        var decsCompression = queryVariabilityModel.GetVariant(deviceConfiguration, "FVM.DynamicEnvironmentCompression");
        if (decsCompression == null)
        {
            this.Log().Error(System.FormattableString.Invariant($"Could not retrieve DynamicEnvironmentCompression variability for instrument {arguments.Instrument}"));
        }
        else
        {
            // E.g. a variant "FVM.DynamicEnvironmentCompression.Basic" selects the value set with
            // id "Basic".
            configName = decsCompression.Split('.').Last();
        }

        // Single throws if no set has the chosen id, so each compression variant offered needs a
        // matching set here.
        string[] possibleValues = config.ValuesSet.Single(item => item.Id.Equals(configName)).Values;

        var supportedValues = queryVariabilityModel.GetVariants(deviceConfiguration, arguments.ProgramTemplateOfChangedProgram, PTMVariation);
        // A null or empty PTM list means no narrowing, not an empty result.
        if (supportedValues == null || !supportedValues.Any())
        {
            return new StringTrimmerPossibleValues { PossibleValues = possibleValues };
        }

        var ptmValues = supportedValues.Select(variant => variant.Split('.').Last());
        // Intersect keeps the set's order and drops duplicates; e.g. set [A, B, C] with PTM
        // variants ending in C and A gives [A, C].
        return new StringTrimmerPossibleValues { PossibleValues = possibleValues.Intersect(ptmValues).ToArray() };
    }
}
