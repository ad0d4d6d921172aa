/*
 * Builds possible values from two variability lookups. The value set is chosen by the last segment
 * of the instrument's FVM.DynamicEnvironmentCompression variant, or by the default set id, with an
 * error logged, when that variant is null. A variant with no matching set also falls back to the
 * default set. Only when the default is missing too does it throw InvalidOperationException. The
 * set is then narrowed to the values the changed program's template lists under PTM.DECSGainRelax,
 * and returned whole when the template lists none.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
internal class DecsGainRelaxValueSelector : IPossibleStringValuesSelector, ILoggable
{
    private const string PTMVariation = "PTM.DECSGainRelax";

    private readonly IQueryVariabilityModel queryVariabilityModel;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public DecsGainRelaxValueSelector(IQueryVariabilityModel queryVariabilityModel, [Instance(IsOptional = true)] ILogging<DecsGainRelaxValueSelector> logging = null)
    {
        this.queryVariabilityModel = queryVariabilityModel;
        Logging = logging;
    }

    public string Name => "DecsGainRelaxValueSelector";

    public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        var configName = config.DefaultStringValuesSetId;
        var decsCompression = queryVariabilityModel.GetVariant(arguments.Instrument.ToHearingDeviceConfiguration(), "FVM.DynamicEnvironmentCompression");
        if (decsCompression == null)
        {
            this.Log().Error(System.FormattableString.Invariant($"Could not retrieve DynamicEnvironmentCompression variability for instrument {arguments.Instrument}"));
        }
        else
        {
            configName = decsCompression.Split('.').Last();
        }

        // SingleOrDefault gives null for a missing id but still throws if two sets share the id.
        string[] possibleValues = config.ValuesSet.SingleOrDefault(item => item.Id.Equals(configName))?.Values;
        if (possibleValues == null)
        {
            // Second chance with the default id; when the variant lookup was null, this repeats
            // the same search and finds nothing new.
            possibleValues = config.ValuesSet.SingleOrDefault(p => p.Id.Equals(config.DefaultStringValuesSetId))?.Values;
        }

        if (possibleValues == null)
        {
            throw new InvalidOperationException(System.FormattableString.Invariant($"Possible value set not found for instrument {arguments.Instrument}"));
        }

        var supportedValues = queryVariabilityModel.GetVariants(arguments.Instrument.ToHearingDeviceConfiguration(), arguments.ProgramTemplateOfChangedProgram, PTMVariation);
        // A null or empty PTM list means no narrowing, not an empty result.
        if (supportedValues == null || !supportedValues.Any())
        {
            return new StringTrimmerPossibleValues { PossibleValues = possibleValues };
        }

        var ptmValues = supportedValues.Select(variant => variant.Split('.').Last());
        // Intersect keeps the set's order and drops duplicates; if none of the set's values are
        // listed, the result is an empty array.
        return new StringTrimmerPossibleValues { PossibleValues = possibleValues.Intersect(ptmValues).ToArray() };
    }
}
