namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

using Syrora.MpConfig;
using Phoenix.ApplicationService.LoggingService;

/// <summary>
/// Configuration facade factory.
/// </summary>
[Export(typeof(IConfigurationFacadeFactory), IsSingleton = true)]
public class ConfigurationFacadeFactory : IConfigurationFacadeFactory, ILoggable
{
    /// <summary>
    /// Program linking name used when none is chosen elsewhere.
    /// </summary>
    internal const string DefaultProgramLinking = "FVM.ProgramLinking.StandardProgramCycle";

    /// <summary>
    /// Name of the configuration file to load the configuration from.
    /// </summary>
    public const string ConfigurationFile = "TrimmerConfig.xml";

    /// <summary>
    /// Logging is optional and lazy, so Logging may be null.
    /// </summary>
    private readonly Lazy<ILogging<ConfigurationFacadeFactory>>? logging;
    private readonly IQueryVariabilityModel variabilityModel;
    private readonly IQueryHipcModel hipcModel;
    private readonly Config.PossibleValuesSelectors.IPossibleMatrixValuesSelector[] matrixValuesSelector;
    private readonly Config.PossibleValuesSelectors.IPossibleStringValuesSelector[] stringValuesSelector;
    private readonly Config.PossibleValuesSelectors.IPossibleRangeValuesSelector[] rangeValuesSelector;
    private readonly string configurationName;
    private TrimmerEngineConfiguration? configuration;

    /// <inheritdoc/>
    public ILogging? Logging => this.logging?.Value;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationFacadeFactory"/> class.
    /// </summary>
    /// <param name="variabilityModel">The variability model.</param>
    /// <param name="hipcModel">The hipc model.</param>
    /// <param name="matrixValuesSelector">Possible matrix selectors.</param>
    /// <param name="stringValuesSelector">Possible string selectors.</param>
    /// <param name="rangeValuesSelector">Possible range selectors.</param>
    /// <param name="configurationName">The name of the configuration to load/use.</param>
    /// <param name="logging">The logging.</param>
    [ImportingConstructor]
    internal ConfigurationFacadeFactory(
        IQueryVariabilityModel variabilityModel,
        IQueryHipcModel hipcModel,
        Config.PossibleValuesSelectors.IPossibleMatrixValuesSelector[] matrixValuesSelector,
        Config.PossibleValuesSelectors.IPossibleStringValuesSelector[] stringValuesSelector,
        Config.PossibleValuesSelectors.IPossibleRangeValuesSelector[] rangeValuesSelector,
        [Instance("ConfigurationName", IsOptional = true)] string? configurationName = null,
        [Instance(IsOptional = true)] Lazy<ILogging<ConfigurationFacadeFactory>>? logging = null)
    {
        this.variabilityModel = variabilityModel;
        this.hipcModel = hipcModel;
        this.matrixValuesSelector = matrixValuesSelector;
        this.stringValuesSelector = stringValuesSelector;
        this.rangeValuesSelector = rangeValuesSelector;

        // Without an injected name, the default embedded configuration file is used.
        this.configurationName = configurationName ?? ConfigurationFile;
        this.logging = logging;
    }

    /// <inheritdoc/>
    public IConfigurationFacade GetConfigurationFacade(TrimmerParameter trimmerParameter)
    {
        // This will only execute the "expensive" load of the configuration the first time a configuration facade
        // is required. This will lead to a minor peek in resource consumption for the first trimmer.
        this.EnsureTrimmerConfigurationLoaded();

        // The configuration is non-null here because EnsureTrimmerConfigurationLoaded has just
        // run.
        return new Config.ConfigurationFacade(
            trimmerParameter,
            this.variabilityModel,
            this.hipcModel,
            this.matrixValuesSelector,
            this.stringValuesSelector,
            this.rangeValuesSelector,
            this.configuration!.TrimmersRepository,
            this.configuration.ProgramLinkingConfigurations,
            this.configuration.ReadOnlyTrimmerRules,
            this.Log());
    }

    /// <summary>
    /// Loads the trimmer engine configuration from an embedded resource or file into an instance of <see cref="TrimmerEngineConfiguration"/>.
    /// </summary>
    /// <param name="fileName">Filename to load the configuration from, if <c>null</c> use the <see cref="ConfigurationFile"/> configuration.</param>
    /// <returns>Loaded configuration.</returns>
    public static TrimmerEngineConfiguration LoadConfiguration(string? fileName = null)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            fileName = ConfigurationFile;
        }

        var currentAssembly = typeof(ConfigurationFacadeFactory).Assembly;
        // Resource names carry a namespace prefix, so the file is matched by suffix, ignoring
        // case. If several names end with the file name, the first one listed wins.
        var configurationFile = currentAssembly.GetManifestResourceNames()
            .FirstOrDefault(name => name.EndsWith(fileName, StringComparison.InvariantCultureIgnoreCase));

        var serializationOption = new SerializationOptions { UseXmlSerializer = true };

        TrimmerEngineConfiguration result;
        if (configurationFile is null)
        {
            // Cannot locate embedded resource, this might be because this is a unit test.
            configurationFile = Path.Combine(Path.GetDirectoryName(currentAssembly.Location) ?? string.Empty, "TestData", fileName);

            using (var fileStream = new FileStream(configurationFile, FileMode.Open))
            {
                result = fileStream.FromXml<TrimmerEngineConfiguration>(serializationOption)!;
            }
        }
        else
        {
            // Use embedded resource.
            using (var resourceStream = currentAssembly.GetManifestResourceStream(configurationFile))
            {
                // The resource name came from GetManifestResourceNames, so the stream is expected
                // to exist.
                result = resourceStream!.FromXml<TrimmerEngineConfiguration>(serializationOption)!;
            }
        }

        return result;
    }

    private void EnsureTrimmerConfigurationLoaded()
    {
        // After the first successful load, later calls return without reloading the file.
        if (this.configuration is not null)
        {
            return;
        }

        this.configuration = LoadConfiguration(this.configurationName);
    }
}
