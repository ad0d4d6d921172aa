/*
 * Picks which configured string value set the trimmer offers, using the variability model's
 * PTM.AFBControl variation. GetValues reads that property for the changed program's template. If
 * the property says the template inherits, it uses the template of the first selected instrument's
 * program at default(ProgramId) instead. It then returns the "Extended" set when that template
 * lists the OnMusic variant, and otherwise the config's default set.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
internal class AntiFeedbackValuesSelector : IPossibleStringValuesSelector, ILoggable
{
    private readonly IQueryVariabilityModel queryVariabilityModel;

    [ImportingConstructor]
    public AntiFeedbackValuesSelector(IQueryVariabilityModel queryVariabilityModel, [Instance(IsOptional = true)] ILogging<AntiFeedbackValuesSelector> logging = default)
    {
        this.queryVariabilityModel = queryVariabilityModel;
        Logging = logging;
    }

    public ILogging Logging { get; private set; }

    public string Name => "AntiFeedbackValuesSelector";

    public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        const string vartype = "PTM.AFBControl";
        const string onMusicOn = "OnMusic";
        const string inherit = "Inherit";

        string applicableProgramTemplate = arguments.ProgramTemplateOfChangedProgram;
        HearingDeviceConfiguration deviceConfiguration = arguments.Instrument.ToHearingDeviceConfiguration();
        string varget = queryVariabilityModel.GetProperty(deviceConfiguration, applicableProgramTemplate, vartype);
        // The property comes back as a full variant name, so "Inherit" is matched as
        // "PTM.AFBControl.Inherit".
        if ($"{vartype}.{inherit}".Equals(varget))
        {
            // First throws if the instrument selection is empty, and the indexer needs a program
            // under default(ProgramId).
            applicableProgramTemplate = arguments.InstrumentSelection.AsEnumerable().First().Programs[default(ProgramId)].ProgramTemplate;
        }

        var onMusicSet = queryVariabilityModel.GetVariants(deviceConfiguration, applicableProgramTemplate, vartype).Contains($"{vartype}.{onMusicOn}");
        // Single below throws unless exactly one entry in ValuesSet has this id, so "Extended"
        // must exist whenever OnMusic is offered.
        var configName = onMusicSet ? "Extended" : config.DefaultStringValuesSetId;
        return new StringTrimmerPossibleValues
        {
            PossibleValues = config.ValuesSet.Single(item => item.Id.Equals(configName)).Values
        };
    }
}
