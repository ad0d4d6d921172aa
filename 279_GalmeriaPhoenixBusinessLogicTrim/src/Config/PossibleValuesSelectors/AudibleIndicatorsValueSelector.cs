/*
 * Returns a setting's possible values by finding its unit and property in the instrument's shared
 * end-user settings map. GetValues needs one prodRegs definition. It takes the unit and property
 * names from that definition or from its single locator. It then deserializes the map from XML and
 * finds the matching unit, then the matching property. A missing definition, name, unit or
 * property returns an empty StringTrimmerPossibleValues with an error or warning logged. A null
 * map returns empty without logging.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config.PossibleValuesSelectors;

[Export(typeof(IPossibleStringValuesSelector), IsSingleton = true)]
internal class AudibleIndicatorsValueSelector : IPossibleStringValuesSelector
{
    /// <summary>
    /// Lazy, so the end-user settings service is only resolved once a call gets past the definition
    /// and name checks.
    /// </summary>
    private readonly Lazy<IQueryEndUserSettings> queryEndUserSettings;
    private readonly ILogging<AudibleIndicatorsValueSelector> logging;

    [ImportingConstructor]
    public AudibleIndicatorsValueSelector(
        Lazy<IQueryEndUserSettings> queryEndUserSettings,
        [Instance(IsOptional = true)] ILogging<AudibleIndicatorsValueSelector> logging = null)
    {
        this.queryEndUserSettings = queryEndUserSettings;
        this.logging = logging;
    }

    public string Name => "AudibleIndicatorsValueSelector";

    public IStringTrimmerPossibleValues GetValues(StringTrimmerConfig config, PossibleValuesSelectorArguments arguments)
    {
        // SingleOrDefault gives null when there are no definitions, but throws when there is more
        // than one.
        var prodRegsDefinition = arguments.ProdRegsDefinitions.SingleOrDefault();
        if (prodRegsDefinition == null)
        {
            logging.Error("AudibleIndicatorsValueSelector only supports having a single unit and prodRegs defined in order to find the possible values.");
            return new StringTrimmerPossibleValues();
        }

        // Explicit Unit and Name take priority; each falls back to a part of the single locator
        // when unset.
        var unitName = prodRegsDefinition.Unit ?? (prodRegsDefinition.ProdRegsLocators?.SingleOrDefault()).GetPart("Unit");
        var propertyName = prodRegsDefinition.Name ?? (prodRegsDefinition.ProdRegsLocators?.SingleOrDefault()).GetPart("Name");

        if (unitName == null || propertyName == null)
        {
            logging.Error("AudibleIndicatorsValueSelector only supports having a single unit and prodRegs defined in order to find the possible values.");
            return new StringTrimmerPossibleValues();
        }

        var seusMap = queryEndUserSettings.Value.GetSharedEndUserSettingsMap(arguments.Instrument);
        if (seusMap == null)
        {
            return new StringTrimmerPossibleValues();
        }

        // The map is deserialized again on every call. The reader is disposed when the block
        // exits, including on the early returns inside it.
        using (var reader = seusMap.CreateReader())
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SharedEndUserSettingsMap));
            // Units are matched by ProdRegsUnitName and then properties by ProdRegsName;
            // SingleOrDefault throws if either name appears twice.
            var seusUnit = ((SharedEndUserSettingsMap)serializer.Deserialize(reader)).Units.SingleOrDefault(unit => unit.ProdRegsUnitName.Equals(unitName));
            if (seusUnit == null)
            {
                logging.Warn($"Couldn't find seusUnit: {unitName} in seusMap.xml");
                return new StringTrimmerPossibleValues();
            }

            var seusProperty = seusUnit.Properties.SingleOrDefault(property => property.ProdRegsName.Equals(propertyName));
            if (seusProperty == null)
            {
                logging.Warn($"Couldn't find seusProperty: {propertyName} in seusMap.xml");
                return new StringTrimmerPossibleValues();
            }

            return new StringTrimmerPossibleValues
            {
                PossibleValues = seusProperty.PossibleValues
            };
        }
    }
}
