/*
 * Extension methods that copy a PcsConfiguration into query-information records, replacing each
 * missing string with an empty one. Both methods accept a null configuration; in that case only
 * QueryUrl and the error information can stay null, and the schema version defaults to empty when
 * not given.
 */
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.PackageUpdates;

internal static class ContractExtensions
{
    public static PcsQueryInformation ToQueryInformation(this PcsConfiguration pcsConfiguration, string configurationSchemaVersion = default,
        ErrorInformation errorInfo = default)
    {
        return new PcsQueryInformation()
        {
            QueryUrl = pcsConfiguration?.ConfigurationUrl,
            UpdateLevel = pcsConfiguration?.UpdateLevel ?? string.Empty,
            BranchTag = pcsConfiguration?.BranchTag ?? string.Empty,
            ConfigurationSchemaVersion = configurationSchemaVersion ?? string.Empty,
            QueryErrorInformation = errorInfo,
        };
    }

    public static ConfigurationQueryInformation ToConfigurationQueryInformation(this PcsConfiguration pcsConfiguration, string configurationSchemaVersion = default,
        ErrorInformation errorInfo = default)
    {
        // Same mapping as ToQueryInformation plus the client identity fields, which also become
        // empty strings when the configuration is null.
        return new ConfigurationQueryInformation()
        {
            ClientId = pcsConfiguration?.ClientId ?? string.Empty,
            ClientVersion = pcsConfiguration?.ClientVersion ?? string.Empty,
            QueryUrl = pcsConfiguration?.ConfigurationUrl,
            UpdateLevel = pcsConfiguration?.UpdateLevel ?? string.Empty,
            BranchTag = pcsConfiguration?.BranchTag ?? string.Empty,
            ConfigurationSchemaVersion = configurationSchemaVersion ?? string.Empty,
            QueryErrorInformation = errorInfo,
        };
    }
}
