/*
 * Translates a hearing device configuration into an EPDS configuration, which is a read-only map
 * from EPDS property UIDs to value UIDs. The conversion first looks the instrument's model up in
 * the portfolio document, then loads its generic model and its hardware platform section. It seeds
 * the map with five base UIDs. It then adds UIDs for a fixed set of named properties and for each
 * instrument property that matches a hardware platform variation. A missing model or generic model
 * yields null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpConfig.Core;
using Syrora.MpConfig.Extensions;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;

namespace Syrora.MpConfig.HipcModel
{
    public partial class HipcModelService : IQueryHipcModel
    {
        private static Version Gen_7_3 = new Version(7, 3);
        private static readonly string[] NoneHooks = new string[] { "HIPC.Hook.None" };

        public EpdsConfiguration ConvertHearingDeviceConfigurationToEpds(HearingDeviceConfiguration instrument)
        {
            // The sensor is created only when a logger factory is present, and a null sensor is
            // still accepted by the using statement, so timing is optional.
            using (var epdsConversionSensor = loggerFactory?.CreatePerformanceSensor(nameof(HipcModelService), $"{nameof(ConvertHearingDeviceConfigurationToEpds)}(instrument)"))
            {
                ValidateInstrument(instrument);

                // SingleOrDefault returns null when no model has the matching Id, which is handled
                // just below, but it throws if two InternalInstrumentModel elements share that Id.
                var internalInstrumentModel = documentRetrieval.RetrieveFullPortfolioDocument().Elements("GenericModel").Elements("InternalInstrumentModel").SingleOrDefault(x => x.Attribute("Id").Value == instrument.InternalInstrumentModel());
                if (internalInstrumentModel == null)
                    return null;

                var genericModel = documentRetrieval.RetrieveGenericModelDocument(instrument.GenericModel(), instrument.ReleasePackageVersion());
                if (genericModel == null)
                    return null;

                // This section supplies both the hardware platform Uid used in the base map and
                // the Variation elements matched against instrument properties further down.
                var hwPlatformSection = hardwarePlatformResolver.ResolveHardwarePlatformSection(instrument);

                //Start by adding the base EPDS UIDs that we always need
                Dictionary<uint, uint> epdsUids = new()
                {
                    { HipcModelConstants.EpdsUids["HIPC.GenericModel"], uint.Parse(genericModel.Attribute("Uid").Value) },
                    { HipcModelConstants.EpdsUids["HIPC.InternalInstrumentModel"], uint.Parse(internalInstrumentModel.Attribute("Uid").Value) },
                    { HipcModelConstants.EpdsUids["HIPC.InternalInstrumentBrand"], uint.Parse(internalInstrumentModel.Element("InternalInstrumentBrand").Attribute("Uid").Value) },
                    { HipcModelConstants.EpdsUids["HIPC.HardwarePlatform"], uint.Parse(hwPlatformSection.Attribute("Uid").Value) },
                    { HipcModelConstants.EpdsUids["HIPC.Style"], ResolveStyleUid(instrument.Style()) }
                };

                // This must be assigned before the local function runs, because the function reads
                // hipcProperties.
                var hipcProperties = documentRetrieval.RetrievePropertiesAndUids(instrument);
                InsertPropertyUidIfPresentInInstrument(instrument, "HIPC.Earpiece");
                InsertPropertyUidIfPresentInInstrument(instrument, "HIPC.Hook");
                InsertPropertyUidIfPresentInInstrument(instrument, "HIPC.Vent");
                InsertPropertyUidIfPresentInInstrument(instrument, "HIPC.Tubing");
                InsertPropertyUidIfPresentInInstrument(instrument, "HIPC.AttachmentMethod");

                //Now add the variations of the hw platform variation document from properties
                var variations = hwPlatformSection.Elements("Variation");
                // Each property key is matched against a Variation Id, and its value, as text via
                // ToString, against that variation's Variant Id. A matching variation with no
                // matching variant aborts the whole conversion with ArgumentException.
                foreach (var instrumentProperty in instrument.Properties)
                {
                    //Identify the variation entry that it refers to
                    var variation = variations.SingleOrDefault(x => x.Attribute("Id").Value == instrumentProperty.Key);
                    if (variation == null)
                        continue; //Not a hw platform relevant variation

                    //Identify the variant entry in the hw platform variation document
                    var variationsEntry =
                            variation.Elements("Variants")
                            .Elements("Variant")
                            .SingleOrDefault(x => x.Attribute("Id").Value == instrumentProperty.Value.ToString())
                        ?? throw new ArgumentException($"The variant '{instrumentProperty.Value}' is not found in the HWPC for '{instrumentProperty.Key}'", nameof(instrument));

                    // Dictionary.Add throws if the variation Uid is already a key, such as a base
                    // UID or one added for a named property. For example, a variation with Uid 12
                    // and a matching variant with Uid 5 adds the pair 12 → 5.
                    epdsUids.Add(
                        uint.Parse(variation.Attribute("Uid").Value),            // xx EPDS UID
                        uint.Parse(variationsEntry.Attribute("Uid").Value));  // yy EPDS UID
                }

                // ReadOnlyDictionary wraps the local map, so the returned Properties cannot be
                // changed by callers.
                return new EpdsConfiguration
                {
                    Properties = new ReadOnlyDictionary<uint, uint>(epdsUids)
                };

                void InsertPropertyUidIfPresentInInstrument(HearingDeviceConfiguration instrument, string propertyName)
                {
                    // Both the property name and its value must be keys in hipcProperties; a
                    // property whose value is missing there is skipped.
                    if (instrument.TryGetPropertyValue(propertyName, out string propertyValue) && hipcProperties.TryGetValue(propertyName, out uint epdsUid)
                        && hipcProperties.TryGetValue(propertyValue, out uint valueUid))
                        epdsUids.Add(epdsUid, valueUid);
                }
            }
        }
    }
}
