/*
 * Answers questions about a configuration's ProdRegs map and shared end-user settings map:
 * property types and limits, unit scopes, which units a program template allows, and which units
 * and properties are shared end-user settings. Each map is fetched as XML through the injected
 * query services and deserialized with XmlSerializer. The result is memoized in a
 * ConcurrentDictionary keyed by product model and release package version, so later calls for the
 * same pair skip the fetch. The caches are per instance, and the export is non-singleton, so each
 * created facade starts with empty caches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    [Export(typeof(HardwareAbstractionModelFacade), IsSingleton = false)]
    public class HardwareAbstractionModelFacade
    {
        private readonly IQueryHardwareAbstractionModel halConfiguration;
        private readonly IQueryEndUserSettings queryEndUserSettings;
        /// <summary>
        /// A null map result is cached too, so a missing map is not fetched again for that key.
        /// </summary>
        private readonly ConcurrentDictionary<GetProdRegsMapCacheKey, ProdRegsMap> prodRegsConfigCache = new ConcurrentDictionary<GetProdRegsMapCacheKey, ProdRegsMap>();
        private readonly ConcurrentDictionary<GetProdRegsMapCacheKey, string[]> seusUnitNameCache = new ConcurrentDictionary<GetProdRegsMapCacheKey, string[]>();
        private readonly ConcurrentDictionary<GetProdRegsMapCacheKey, EndUserSetting[]> seusPropertyNameCache = new ConcurrentDictionary<GetProdRegsMapCacheKey, EndUserSetting[]>();
        /// <summary>
        /// Maps a Phoenix property class to its ProdRegs representation. Boolean and String share
        /// StringProdRegs, integer kinds use their double counterparts, and Spectrum is stored as a
        /// matrix of doubles.
        /// </summary>
        private static readonly Dictionary<Type, Type> TypeMapping = new Dictionary<Type, Type>
                                                              {
                                                                  { typeof(BooleanProperty),  typeof(StringProdRegs) },
                                                                  { typeof(StringProperty),   typeof(StringProdRegs) },
                                                                  { typeof(SpectrumProperty), typeof(MatrixDoubleProdRegs) },
                                                                  { typeof(DoubleProperty),   typeof(DoubleProdRegs) },
                                                                  { typeof(VectorDoubleProperty), typeof(VectorDoubleProdRegs) },
                                                                  { typeof(MatrixDoubleProperty), typeof(MatrixDoubleProdRegs) },
                                                                  { typeof(IntProperty), typeof(DoubleProdRegs) },
                                                                  { typeof(VectorIntProperty), typeof(VectorDoubleProdRegs) },
                                                                  { typeof(MatrixIntProperty), typeof(MatrixDoubleProdRegs) }
                                                              };

        [ImportingConstructor]
        public HardwareAbstractionModelFacade(IQueryHardwareAbstractionModel halConfiguration, IQueryEndUserSettings queryEndUserSettings)
        {
            this.halConfiguration = halConfiguration;
            this.queryEndUserSettings = queryEndUserSettings;
        }

        /// <summary>
        /// Loads and caches the map on first use for this key; the version comes from the map's
        /// ConfigurationMetadata.
        /// </summary>
        public string GetPropertyMapVersion(HipcConfiguration hiKey)
        {
            var prodRegsMap = GetProdRegConfig(hiKey);
            return prodRegsMap.ConfigurationMetadata.Version.ToString();
        }

        /// <summary>
        /// Gets the Phoenix type for a given ProdRegs type.
        /// </summary>
        /// <param name="unitName">Type name.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Phoenix type.</returns>
        public PropertyType GetPropertyType(HipcConfiguration hiKey, string unitName, string propertyName)
        {
            // Lookup has two levels: the unit by name, then the property inside that unit. A
            // missing unit or property, including the case of a missing map, throws
            // InvalidOperationException naming what was not found.
            var prodRegsMap = GetProdRegConfig(hiKey);
            var unitDefinition = FindUnitDefinition(unitName, prodRegsMap);
            if (unitDefinition == null)
            {
                throw new InvalidOperationException($"Unknown Unit name:{unitName}");
            }
            var propertyDef = FindPropDefinition(unitDefinition, propertyName);
            if (propertyDef == null)
            {
                throw new InvalidOperationException($"Unknown ProdRegs type:{propertyName}");
            }

            var propertyType = propertyDef.Type;
            var pt = new PropertyType();
            // The definition's Type string must match a Constants name exactly. For example,
            // "VectorInt" gives VectorIntProperty, but "vectorint" falls to default and throws.
            switch (propertyType)
            {
                case Constants.PropertyInt:
                    pt.ValueType = typeof(IntProperty);
                    break;
                case Constants.PropertyVectorInt:
                    pt.ValueType = typeof(VectorIntProperty);
                    break;
                case Constants.PropertyMatrixInt:
                    pt.ValueType = typeof(MatrixIntProperty);
                    break;
                case Constants.PropertyDouble:
                    pt.ValueType = typeof(DoubleProperty);
                    break;
                case Constants.PropertyVectorDouble:
                    pt.ValueType = typeof(VectorDoubleProperty);
                    break;
                case Constants.PropertyMatrixDouble:
                    pt.ValueType = typeof(MatrixDoubleProperty);
                    break;
                case Constants.PropertyString:
                    pt.ValueType = typeof(StringProperty);
                    break;
                case Constants.PropertyBoolean:
                    pt.ValueType = typeof(BooleanProperty);
                    break;
                case Constants.PropertySpectrum:
                    pt.ValueType = typeof(SpectrumProperty);
                    break;
                default:
                    throw new InvalidOperationException($"Unsupported type:{propertyType}");
            }

            // Limits, precision and MaxBytes are copied as they stand. Null Restrictions become an
            // empty array; otherwise each restriction's Value is taken.
            pt.MaxValue = propertyDef.MaxValue;
            pt.MinValue = propertyDef.MinValue;
            pt.Precision = propertyDef.Precision;
            pt.Restrictions = propertyDef.Restrictions == null ? Array.Empty<string>() : propertyDef.Restrictions.Select(e => e.Value).ToArray();
            pt.MaxBytes = propertyDef.MaxBytes;

            return pt;
        }

        /// <summary>
        /// Gets the Scope for a unit of a specific name. Either Program or General.
        /// </summary>
        public string GetUnitScope(HipcConfiguration hiKey, string unitName)
        {
            // Returns null rather than throwing when the unit or map is missing.
            var prodRegsMap = GetProdRegConfig(hiKey);
            var unitDefinition = FindUnitDefinition(unitName, prodRegsMap);

            return unitDefinition?.ProdRegsScope;
        }

        /// <summary>
        /// A null map or null Units gives null; otherwise returns the first unit whose Name equals
        /// unitName ordinally and case-sensitively.
        /// </summary>
        private static UnitsUnit FindUnitDefinition(string unitName, ProdRegsMap prodRegsMap)
        {
            if (prodRegsMap == null)
            {
                return null;
            }

            var units = prodRegsMap.Units;
            if (units == null)
            {
                return null;
            }

            return units.FirstOrDefault(e => unitName.Equals(e.Name));
        }

        /// <summary>
        /// Same pattern for properties: a null unit or Properties gives null, otherwise the first
        /// property whose name matches.
        /// </summary>
        private static UnitsUnitProperty FindPropDefinition(UnitsUnit unitDefinition, string propertyName)
        {
            if (unitDefinition == null)
            {
                return null;

            }
            var props = unitDefinition.Properties;
            if (props == null)
            {
                return null;
            }

            return props.FirstOrDefault(e => propertyName == e.Name);


        }

        /// <summary>
        /// GetOrAdd runs the factory only when the key is absent. Under concurrent first calls it
        /// may run more than once, but only one result is stored. A null result from GetProdRegsMap
        /// gives a null reader, so Deserialize returns null and null is cached. Any failure in
        /// building the key, fetching or deserializing is rethrown as InvalidOperationException
        /// wrapping the original.
        /// </summary>
        private ProdRegsMap GetProdRegConfig(HipcConfiguration hiKey)
        {
            try
            {
                return prodRegsConfigCache.GetOrAdd(
                    GetProdRegsMapCacheKey.FromHipcConfiguration(hiKey),
                    key =>
                    {
                       return Deserialize<ProdRegsMap>(halConfiguration.GetProdRegsMap(HipcConfigurationExtension.ToHearingDeviceConfiguration(hiKey))?.CreateReader());
                    });
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Failed while deserializing ProdRegsMap file. " +
                    "Please regenerate the ProdRegsMap.cs file as it is described in ProdRegsMap.cs", e);
            }
        }

        /// <summary>
        /// Matches on the exact runtime type, so a type not listed in TypeMapping makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public Type GetProdRegsType(PropertyBase property)
        {
            return TypeMapping[property.GetType()];
        }

        /// <summary>
        /// A null or empty template means no restriction, so this returns true. Otherwise it takes
        /// the first group holding a template with that name and checks whether any unit there
        /// links to unitName. Example: template "P1" in a group linking "A" and "B" gives true for
        /// "B", false for "C", and false for an unknown template.
        /// </summary>
        public bool IsUnitValid(HipcConfiguration hiKey, string programTemplate, string unitName)
        {
            if (string.IsNullOrEmpty(programTemplate))
            {
                return true;
            }
            var map = GetProdRegConfig(hiKey);
            if (map == null)
            {
                return false;
            }
            var programTemplateGroup = map.ProgramTemplateGroups
               .FirstOrDefault(e => e.ProgramTemplates.Any(t => t.Name == programTemplate));

            if (programTemplateGroup == null)
            {
                return false;
            }
            return programTemplateGroup.Units.Any(u => u.Link == unitName);
        }

        /// <summary>
        /// Returns true if the unit is defined as a Shared End User Setting.
        /// </summary>
        public bool IsSharedEndUserSettingUnit(HipcConfiguration hiKey, string unitName)
        {
            return GetSharedEndUserSettingsUnitNames(hiKey).Contains(unitName);
        }

        /// <summary>
        /// Cached per key, and the factory uses the hiKey of whichever call filled the entry.
        /// Unsupported configurations cache an empty array. Only General-scope units with a
        /// non-null ProdRegsUnitName are returned.
        /// </summary>
        private string[] GetSharedEndUserSettingsUnitNames(HipcConfiguration hiKey)
        {
            var key = GetProdRegsMapCacheKey.FromHipcConfiguration(hiKey);
            return seusUnitNameCache.GetOrAdd(key, key =>
            {
                if (!queryEndUserSettings.IsAnySharedEndUserSettingsSupported(hiKey))
                {
                    return Array.Empty<string>();
                }

                SharedEndUserSettingsMap seusMap;
                // The using block disposes the XmlReader once deserialization finishes.
                using (var reader = queryEndUserSettings.GetSharedEndUserSettingsMap(hiKey).CreateReader())
                {
                    var deserializer = new XmlSerializer(typeof(SharedEndUserSettingsMap));
                    seusMap = (SharedEndUserSettingsMap) deserializer.Deserialize(reader);
                }

                var seusUnits = seusMap?.Units;

                if (seusUnits != null && seusUnits.Any())
                {
                    var unitNames = new List<string>();
                    foreach (var seusUnit in seusUnits)
                    {
                        if (seusUnit?.SEUSScope == Constants.GeneralUnitScope)
                        {
                            var unitName = seusUnit.ProdRegsUnitName;
                            if (unitName != null)
                            {
                                unitNames.Add(unitName);
                            }
                        }
                    }

                    return unitNames.ToArray();
                }

                return Array.Empty<string>();
            });
        }

        /// <summary>
        /// Uses the same caching and General-scope filter, producing one EndUserSetting per
        /// property of each General unit. When shared settings are unsupported it returns and
        /// caches default (null), whereas a map without units gives an empty array.
        /// </summary>
        public EndUserSetting[] GetSharedEndUserSettings(HipcConfiguration hiKey)
        {
            var key = GetProdRegsMapCacheKey.FromHipcConfiguration(hiKey);
            return seusPropertyNameCache.GetOrAdd(key, key =>
            {
                if (!queryEndUserSettings.IsAnySharedEndUserSettingsSupported(hiKey))
                {
                    return default;
                }

                SharedEndUserSettingsMap seusMap;
                using (var reader = queryEndUserSettings.GetSharedEndUserSettingsMap(hiKey).CreateReader())
                {
                    var deserializer = new XmlSerializer(typeof(SharedEndUserSettingsMap));
                    seusMap = (SharedEndUserSettingsMap) deserializer.Deserialize(reader);
                }

                var seusUnits = seusMap?.Units;

                if (seusUnits != null && seusUnits.Any())
                {
                    var settings = new List<EndUserSetting>();
                    foreach (var seusUnit in seusUnits)
                    {
                        if (seusUnit?.SEUSScope == Constants.GeneralUnitScope)
                        {
                            var unitName = seusUnit.ProdRegsUnitName;
                            foreach (var seusProperty in seusUnit.Properties)
                            {
                                // ProdRegsType is upper-cased with the invariant culture, so
                                // "Double" becomes "DOUBLE" whatever the current culture.
                                var setting = new EndUserSetting
                                {
                                    ProdRegsUnitName = unitName,
                                    ProdRegsPropertyName = seusProperty.ProdRegsName,
                                    ProdRegsPropertyType = seusProperty.ProdRegsType.ToUpperInvariant(),
                                    EndUserSettingName = seusProperty.EndUserSettingName,
                                    EndUserSettingType = seusProperty.EndUserSettingType,
                                };

                                settings.Add(setting);
                            }
                        }
                    }

                    return settings.ToArray();
                }

                return Array.Empty<EndUserSetting>();
            });
        }

        /// <summary>
        /// A null reader returns default(T), which is null for class types, without creating a
        /// serializer; otherwise an XmlSerializer for T reads the document.
        /// </summary>
        private static T Deserialize<T>(XmlReader xmlReader)
        {
            if (xmlReader == null)
            {
                return default(T);
            }

            var deserializer = new XmlSerializer(typeof(T));
            return (T)deserializer.Deserialize(xmlReader);
        }
    }
}
