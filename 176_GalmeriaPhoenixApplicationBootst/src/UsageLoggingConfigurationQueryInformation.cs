using Syrora.MpConfig;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.Application.Bootstrapper;

[DataDictionary(Type = DataInterfaceType.Data, DataSensitivity = Sensitivity.Normal, Service = ServiceName.Godzilla)]
public class UsageLoggingConfigurationQueryInformation
{
    [DataDictionary(ValidFrom = "22.1", Comment = "This is the brand name of the software client, e.g. Genie or Oasis etc.")]
    public string? ClientId { get; set; }

    [DataDictionary(ValidFrom = "22.1", Comment = "This is the version number of the above")]
    public string? ClientVersion { get; set; }

    /// <summary>
    /// This value is kept for backwards compatibility. The logging of errors are done using the FittingSW logging component using PCS Trace Name for identification instead
    /// </summary>
    [DataDictionary(ValidFrom = "22.1", Comment = "moved to Application layer logging")]
    public string? ConfigurationSchemaVersion { get; set; }

    /// <summary>
    /// This value is kept for backwards compatibility. The logging of errors are done using the FittingSW logging component using PCS Trace Name for identification instead 
    /// </summary>
    [DataDictionary(ValidFrom = "22.1", Comment = "moved to Application layer logging")]
    public Uri? ConfigurationUri { get; set; }

    /// <summary>
    /// Builds the logged query details from a query. Only a ConfigurationQueryInformation carries
    /// client identity; any other query logs both ClientId and ClientVersion as empty strings, not
    /// null.
    /// </summary>
    public UsageLoggingConfigurationQueryInformation(PcsQueryInformation queryInformation)
    {
        ClientId = queryInformation is ConfigurationQueryInformation configQueryInformation ? configQueryInformation.ClientId : string.Empty;
        ClientVersion = queryInformation is ConfigurationQueryInformation configQueryInformationVersion ? configQueryInformationVersion.ClientVersion : string.Empty;
        // Copied regardless of query type, so these two fields may still be null when the source
        // values are null.
        ConfigurationSchemaVersion = queryInformation.ConfigurationSchemaVersion;
        ConfigurationUri = queryInformation.QueryUrl;
    }
}
