using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Utility methods used by the OAS data provider.
    /// </summary>
    public static class OasDataProviderUtility
    {
        /// <summary>
        /// The list of supported submodule ids read from SupportedModuleIds.xml.
        /// </summary>
        private static IList<int> supportedSubModuleIds;

        /// <summary>
        /// Gets the supported sub module ids (first two bytes of the module id).
        /// </summary>
        /// <returns>The supported sub module ids (first two bytes of the module id).</returns>
        public static IList<int> GetSupportedSubModuleIds()
        {
            // The list is built once and cached for the process; the check and fill are not
            // locked, so concurrent first calls can each build and add to it.
            if (supportedSubModuleIds == null)
            {
                // The field is assigned before loading, so if a later step throws, following calls
                // return the partly filled or empty list instead of retrying.
                supportedSubModuleIds = new List<int>();
                // The resource is matched by substring, so the first manifest name containing the
                // file name is used, whatever namespace prefix it has.
                string supportedModuleIdsResourceName = typeof(OasDataProviderUtility).Assembly.GetManifestResourceNames().FirstOrDefault(name => name.Contains(@"SupportedModuleIds.xml"));
                if (supportedModuleIdsResourceName == null)
                {
                    throw new OasDataProviderException("Resource SupportedModuleIds.xml not found");
                }

                using (Stream resourceStream = typeof(OasDataProviderUtility).Assembly.GetManifestResourceStream(supportedModuleIdsResourceName))
                {
                    XElement supportedModuleIdsResource = XDocument.Load(resourceStream).Element("SupportedModuleIds");
                    if (supportedModuleIdsResource == null)
                    {
                        throw new OasDataProviderException("Element SupportedModuleIds not found in SupportedModuleIds.xml");
                    }

                    foreach (var supportedModuleId in supportedModuleIdsResource.Elements())
                    {
                        if (supportedModuleId.Name.LocalName.Equals(@"ManufacturerModuleId"))
                        {
                            // Each value must be a decimal integer under the invariant culture; a
                            // bad value throws FormatException.
                            int convertedSupportedModuleId = Convert.ToInt32(supportedModuleId.Value, CultureInfo.InvariantCulture);
                            supportedSubModuleIds.Add(convertedSupportedModuleId);
                        }
                    }

                    // An empty list is treated as a broken resource rather than "nothing
                    // supported".
                    if (supportedSubModuleIds.Count == 0)
                    {
                        throw new OasDataProviderException("ManufacturerModuleId not found in SupportedModuleIds.xml");
                    }
                }
            }

            return supportedSubModuleIds;
        }

        /// <summary>
        /// Gets the supported module ids using the specified manufacturer id.
        /// </summary>
        /// <param name="manufacturerId">The manufacturer id.</param>
        /// <returns>The supported module ids.</returns>
        public static IList<int> GetSupportedModuleIds(int manufacturerId)
        {
            // The manufacturer id fills the high 16 bits and the sub id the low bits, e.g.
            // manufacturer 3 and sub id 5 give 0x00030005 = 196613; a sub id above 0xFFFF would
            // overlap the manufacturer bits.
            return GetSupportedSubModuleIds().Select(submoduleId => (manufacturerId << 16) | submoduleId).ToList();
        }
    }
}
