/*
 * Builds detection results from data already read: a merged property map for one kind of
 * instrument, a partial instrument identified by an update id, and a legacy instrument whose
 * fields are parsed from a string map. Each method only copies or converts its inputs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.HIConnectionManager;

internal class DetectedInstrumentBuilder : IDetectedInstrumentBuilder
{
    /// <inheritdoc />
    public DetectedInstrument CreatePhoenixInstrument(string port, HiidData hiidProperties,
                                                      IReadOnlyDictionary<string, object>? additionalDetectInformation)
    {
        // The keys of the two maps must be distinct, because ToDictionary throws ArgumentException
        // on a duplicate. Additional information therefore cannot override a HIID property. A null
        // additional map is treated as empty.
        var detectInformation = hiidProperties.Properties
            .Concat(additionalDetectInformation ?? new Dictionary<string, object>())
            .ToDictionary(k => k.Key, v => v.Value);
        return new DetectedInstrument
        {
            Port = port,
            Version = hiidProperties.Version,
            DetectInformation = detectInformation
        };
    }

    /// <inheritdoc />
    public DetectedPartialInstrument CreatePhoenixPartialInstrument(string port, Guid updateId,
                                                                    ChipFamilyId chipFamilyId)
    {
        var result = new DetectedPartialInstrument
        {
            Port = port,
            UpdateId = updateId
        };
        return result;
    }

    /// <inheritdoc />
    public DetectedFusionJump3Instrument CreateLegacyInstrument(string port,
                                                                IReadOnlyDictionary<string, string> deviceInfo,
                                                                uint manufacturerId,
                                                                uint familyB0,
                                                                uint familyB1,
                                                                uint style,
                                                                uint options)
    {
        // Every key read here must be present, or a Dictionary indexer throws
        // KeyNotFoundException. Numbers are parsed with the invariant culture: "42" becomes 42 and
        // a null string becomes 0, while "-1" throws OverflowException and "4.2" throws
        // FormatException.
        var result = new DetectedFusionJump3Instrument
        {
            Port           = port,
            Chip           = deviceInfo["ChipFamily"],
            ManufacturerId = manufacturerId,
            FamilyIdB0     = familyB0,
            FamilyIdB1     = familyB1,
            StyleId        = style,
            Options        = options,
            Side           = Convert.ToUInt32(deviceInfo["Side"], CultureInfo.InvariantCulture),
            CoreVersion    = Convert.ToUInt32(deviceInfo["Version"], CultureInfo.InvariantCulture),
            CoreRevision   = Convert.ToUInt32(deviceInfo["Revision"], CultureInfo.InvariantCulture),
            CoreReference  = deviceInfo["Reference"],
            CoreTarget     = deviceInfo["Target"],
            Serial         = Convert.ToUInt32(deviceInfo["Serial"], CultureInfo.InvariantCulture),
            CountryOfManufacturing =
                Convert.ToUInt32(deviceInfo["ManufacturingCountryCode"], CultureInfo.InvariantCulture),
            YearOfManufacturing = Convert.ToUInt32(deviceInfo["ManufacturingYear"], CultureInfo.InvariantCulture)
        };
        return result;
    }
}
