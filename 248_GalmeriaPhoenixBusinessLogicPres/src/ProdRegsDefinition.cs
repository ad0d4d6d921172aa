/*
 * Builds UnitSpec descriptions, each a unit name plus typed properties with optional restrictions,
 * from the ProdRegs map XML for a device configuration. Units under the root's Units element are
 * split by their ProdRegsScope attribute. "General" units form the general set, which is extended
 * with general-scope units from the shared end-user settings map when that map is supported.
 * "Program" units form the program set, and ProgramUnits narrows it to the units linked from the
 * template group that holds a named program template. Each public method reads the map again and
 * throws XmlException when none is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Extensions = System.Xml.Linq.Extensions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Generating ProdRegs definition from prescription Units. 
    /// List of units should reside in ProdRegsMap
    /// </summary>
    internal static class ProdRegsDefinition
    {
        /// <summary>
        /// General, e.g. all but program units
        /// </summary>
        internal static UnitSpec[] GeneralUnits(IQueryHardwareAbstractionModel hardwareAbstractionModel, IQueryEndUserSettings endUserSettingModel, HipcConfiguration hipcConfiguration)
        {
            var prodRegsRoot = hardwareAbstractionModel.GetProdRegsMap(hipcConfiguration.ToHearingDeviceConfiguration());

            if (prodRegsRoot == null)
            {
                throw new XmlException("Xml document invalid. No root element found");
            }

            // The query, the spec projection and the Append calls are all deferred and run only at
            // ToArray. Each spec's Properties stays a lazy query over the XML, so it runs again
            // every time it is enumerated.
            var generalUnits = GetGeneralUnitSpecs(
                from unt in prodRegsRoot.Elements("Units").Elements()
                where (string)unt.Attribute("ProdRegsScope") == "General"
                select unt);
                    
            // Append returns a new sequence rather than changing the old one, so the result must
            // be assigned back.
            foreach (var seusUnitSpec in GetSEUSUnitSpecs(endUserSettingModel, hipcConfiguration))
                generalUnits = generalUnits.Append(seusUnitSpec);
            
            return generalUnits.ToArray();
        }

        /// <summary>
        /// All units from given program
        /// </summary>
        internal static UnitSpec[] ProgramUnits(IQueryHardwareAbstractionModel hardwareAbstractionModel, HipcConfiguration hipcConfiguration, string programTemplate)
        {
            var prodRegsRoot = hardwareAbstractionModel.GetProdRegsMap(hipcConfiguration.ToHearingDeviceConfiguration());
            if (prodRegsRoot == null)
            {
                throw new XmlException("Xml document invalid. No root element found");
            }
            var unitSpecs = AllProgramUnits(hardwareAbstractionModel, hipcConfiguration);
            // Finds the ProgramTemplate with the given Name, climbs to its ProgramTemplateGroup
            // ancestors and takes every Unit under their Units elements. For a template P1 in
            // group G, this yields all Unit elements below G/Units.
            var unitElementsQuery = string.Format(CultureInfo.InvariantCulture,
                "//ProgramTemplateGroups//ProgramTemplate[@Name='{0}']/ancestor::ProgramTemplateGroup/Units//Unit", programTemplate);
            var unitElements = prodRegsRoot.XPathSelectElements(unitElementsQuery);
            // A Unit's Link attribute holds the name of a program unit spec; units without Link
            // give null and match nothing. The sequence is deferred, so it is enumerated again for
            // each spec tested below.
            var ptmNames = unitElements.Select(ui => ui.Attribute("Link")?.Value);

            // The result keeps the order of the map's Units element, not the order of the template
            // group.
            return unitSpecs.Where(unitSpec => ptmNames.Contains(unitSpec.Name)).ToArray();
        }

        /// <summary>
        /// All units, e.g. general and all programs
        /// </summary>
        internal static UnitSpec[] AllProgramUnits(this IQueryHardwareAbstractionModel hardwareAbstractionModel, HipcConfiguration hipcConfiguration)
        {
            // Only units whose ProdRegsScope is Program are returned; general units are not
            // included.
            var prodrRegsRoot = hardwareAbstractionModel.GetProdRegsMap(hipcConfiguration.ToHearingDeviceConfiguration());
            if (prodrRegsRoot == null)
            {
                throw new XmlException("Xml document invalid. No root element found");
            }
            var programUnitSpecs = GetGeneralUnitSpecs(from unit in prodrRegsRoot.Elements("Units").Elements()
                where (string)unit.Attribute("ProdRegsScope") == "Program"
                select unit);

            return programUnitSpecs.ToArray();
        }

        private static IEnumerable<UnitSpec> GetGeneralUnitSpecs(IEnumerable<XElement> prodRegsDocument)
        {
            if (prodRegsDocument == null) throw new ArgumentNullException(nameof(prodRegsDocument));
            // A missing Name or Type attribute becomes null. Restrictions is null when the
            // property has no Restrictions element, and otherwise holds the Value attribute of
            // each child.
            return prodRegsDocument.Select(prodRegsElement => new UnitSpec
            {
                Name = (string)prodRegsElement.Attribute("Name"),
                Properties = from property in prodRegsElement.Elements("Properties")
                                     .Elements()
                              
                              select new PropertySpec
                              {
                                  Name = (string)property.Attribute("Name"),
                                  Type = (string)property.Attribute("Type"),
                                  Restrictions = property.Element("Restrictions")?.Elements().Select(x => (string)x.Attribute("Value")).ToArray(),
                              }
            });

        }

        /// <summary>
        /// This is an iterator, so the support check and deserialization run only when GeneralUnits
        /// enumerates it. An unsupported configuration yields nothing.
        /// </summary>
        private static IEnumerable<UnitSpec> GetSEUSUnitSpecs(IQueryEndUserSettings endUserSettingModel, HipcConfiguration hipcConfiguration)
        {
            if (!endUserSettingModel.IsAnySharedEndUserSettingsSupported(hipcConfiguration))
                yield break;

            SharedEndUserSettingsMap seusMap;
            using (var reader = endUserSettingModel.GetSharedEndUserSettingsMap(hipcConfiguration).CreateReader())
            {
                // The map element is turned into a SharedEndUserSettingsMap with XmlSerializer
                // through an XML reader over that element.
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SharedEndUserSettingsMap));
                seusMap = (SharedEndUserSettingsMap)serializer.Deserialize(reader);
            }
            var seusUnits = seusMap.Units;

            foreach (var seusUnit in seusUnits)
            {
                // Null entries and units whose SEUSScope is not exactly "General" are skipped.
                if (seusUnit?.SEUSScope != "General")
                    continue;
                
                var seusProperties=new List<PropertySpec>();
                foreach (var seusProperty in seusUnit.Properties)
                {
                    var prodRegsName = seusProperty.ProdRegsName;
                    var prodRegsType = seusProperty.ProdRegsType;

                    // Properties from the shared end-user settings carry only the ProdRegs name
                    // and type, so their Restrictions stay null.
                    seusProperties.Add(new PropertySpec
                    {
                        Name = prodRegsName,
                        Type = prodRegsType
                    });

                }

                yield return new UnitSpec { Name = seusUnit.ProdRegsUnitName,
                   
                    Properties = seusProperties
                };


            }
        }
    }

    /// <summary>
    /// Restrictions is null when the map declares none for the property.
    /// </summary>
    public class PropertySpec
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public IReadOnlyCollection<string> Restrictions { get; set; }
    }

    /// <summary>
    /// Name is used as the dictionary key in PrescribeContext, so two specs must not share a Name.
    /// </summary>
    public class UnitSpec
    {
        public string Name { get; set; }
        public IEnumerable<PropertySpec> Properties { get; set; }
    }
}
