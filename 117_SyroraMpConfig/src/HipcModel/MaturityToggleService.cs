/*
 * Answers whether a named maturity toggle applies to an instrument, gated by a global switch. The
 * switch is resolved on first use and then cached. Only when the switch is on does the query load
 * the instrument's maturity toggle document and search it by name.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Extensions.Logging;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.HipcModel
{
    public class MaturityToggleService : IQueryMaturityToggles
    {
        private readonly IMaturityTogglesConfigurationProvider maturityTogglesEnabledProvider;
        private readonly ILoggerFactory loggerFactory;
        private readonly IServiceConfigurationProvider serviceConfigurationProvider;
        private readonly DocumentRetrieval documentRetrieval;
        /// <summary>
        /// This is null until the first read of MaturityTogglesEnabled. After that it holds true or
        /// false, and later reads reuse it instead of asking the providers again.
        /// </summary>
        private bool? maturityTogglesEnabled;

        public MaturityToggleService(DocumentRetrieval documentRetrieval, ILoggerFactory loggerFactory, IServiceConfigurationProvider serviceConfigurationProvider, IMaturityTogglesConfigurationProvider maturityTogglesEnabledProvider)
        {
            this.loggerFactory = loggerFactory;
            this.documentRetrieval = documentRetrieval;
            this.serviceConfigurationProvider = serviceConfigurationProvider;
            this.maturityTogglesEnabledProvider = maturityTogglesEnabledProvider;
        }

        private bool MaturityTogglesEnabled
        {
            get
            {
                // Singleton behavior - get all the stuff once
                if (maturityTogglesEnabled == null)
                {
                    maturityTogglesEnabled = maturityTogglesEnabledProvider?.MaturityTogglesEnabled;

                    if (maturityTogglesEnabled == null)
                    {
                        // This is the fallback when the dedicated provider is absent or gives no
                        // answer. It reads the service setting named MaturityTogglesEnabled and
                        // compares it case-insensitively with "true". A missing provider or a
                        // missing value yields false, so the flag is never left null.
                        maturityTogglesEnabled = serviceConfigurationProvider?.LookupValue(nameof(MaturityTogglesEnabled))?.ToLower() == "true";
                    }
                }

                return maturityTogglesEnabled.Value;
            }
        }

        public bool HasMaturityToggle(HearingDeviceConfiguration instrument, string maturityToggle)
        {
            using (var sensor = loggerFactory?.CreatePerformanceSensor(nameof(MaturityToggleService), nameof(HasMaturityToggle)))
            {
                // When the switch is off, the answer is false without loading any document.
                if (MaturityTogglesEnabled)
                {
                    var maturityToggleDoc = documentRetrieval.RetrieveMaturityToggleDocument(instrument);
                    // Name matching is exact and case-sensitive, and a null document gives false.
                    return maturityToggleDoc?.Elements("MaturityToggle")?.Any(d => d.Attribute("Name").Value == maturityToggle) ?? false;
                }
                return false;
            }
        }
    }
}
