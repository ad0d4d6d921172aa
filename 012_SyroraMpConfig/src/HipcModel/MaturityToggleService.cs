/*
 * Reports whether an instrument's maturity toggle document lists a named toggle, behind a global
 * on/off flag. The flag is resolved lazily on first query and cached for the life of the
 * singleton. A dedicated toggles provider wins. Otherwise the service configuration value
 * "MaturityTogglesEnabled" is used, and a missing provider or key counts as off. While the flag is
 * off, no document is fetched and every query answers false.
 */
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;

namespace Syrora.MpConfig.HipcModel;

[Export(typeof(IQueryMaturityToggles), IsSingleton = true)]
public class MaturityToggleService : IQueryMaturityToggles
{
    private readonly IMaturityTogglesConfigurationProvider? maturityTogglesEnabledProvider;
    private readonly ILoggerFactory? loggerFactory;
    private readonly IServiceConfigurationProvider? serviceConfigurationProvider;
    private readonly DocumentRetrieval documentRetrieval;
    /// <summary>
    /// Null means not yet resolved; once set it is never cleared, so later configuration changes
    /// are not picked up.
    /// </summary>
    private bool? maturityTogglesEnabled;
    private bool MaturityTogglesEnabled
    {
        get
        {
            if (maturityTogglesEnabled == null)
            {
                maturityTogglesEnabled = maturityTogglesEnabledProvider?.MaturityTogglesEnabled;
                if (maturityTogglesEnabled == null)
                {
                    // ToLower makes "True" or "TRUE" count as on. A missing key gives null, which
                    // is not equal to "true" and so yields false.
                    maturityTogglesEnabled = serviceConfigurationProvider?.LookupValue("MaturityTogglesEnabled")?.ToLower() == "true";
                }
            }
            return maturityTogglesEnabled.Value;
        }
    }

    [ImportingConstructor]
    public MaturityToggleService(
        DocumentRetrieval documentRetrieval,
        [Instance(IsOptional = true)] ILoggerFactory? loggerFactory,
        [Instance(IsOptional = true)] IServiceConfigurationProvider? serviceConfigurationProvider,
        [Instance(IsOptional = true)] IMaturityTogglesConfigurationProvider? maturityTogglesEnabledProvider)
    {
        this.loggerFactory = loggerFactory;
        this.documentRetrieval = documentRetrieval;
        this.serviceConfigurationProvider = serviceConfigurationProvider;
        this.maturityTogglesEnabledProvider = maturityTogglesEnabledProvider;
    }

    public bool HasMaturityToggle(HearingDeviceConfiguration instrument, string maturityToggle)
    {
        // The sensor is disposed when the method exits; with no logger factory it is null and the
        // using statement skips disposal.
        using var performance = loggerFactory?.CreatePerformanceSensor(nameof(MaturityToggleService), nameof(HasMaturityToggle));
        if (!MaturityTogglesEnabled)
        {
            return false;
        }

        XElement? maturityToggleDoc = documentRetrieval.RetrieveMaturityToggleDocument(instrument);

        // Name must match exactly, case included. A null document yields false through the final
        // ?? operator.
        return maturityToggleDoc?.Elements("MaturityToggle")?.Any(e => e.Attribute("Name").Value == maturityToggle) ?? false;
    }
}
