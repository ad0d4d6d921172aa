/*
 * Declares conversions among HiidData, chip parameter lists, string-keyed parameter dictionaries,
 * JSON text and raw byte arrays, plus lookups of HIID key and chip parameter names. Every member
 * but ConvertToJson(HiidData) takes a platform target UID, and the lookups plus the dictionary,
 * byte-array and name-list inputs also take a Version.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.HiidTransformationEngine;

public interface IHiidTransformationEngine
{
    IEnumerable<string> GetHiidKeys(Version version, int esPlatformTargetUid);

    IEnumerable<string> GetHiidChipParameters(Version version, int esPlatformTargetUid);

    IEnumerable<string> GetHiidChipParametersByGroup(Version version, string group, int esPlatformTargetUid);

    IEnumerable<HiidChipParameter> TransformToChip(HiidData hiidData, int esPlatformTargetUid);

    HiidData TransformToHiidData(Version version, IReadOnlyDictionary<string, object> parameters, int esPlatformTargetUid);

    string ConvertToJson(Version version, int esPlatformTargetUid, byte[] hiidData, bool indented = false);

    /// <summary>
    /// Needs no UID or Version, unlike the byte-array overload above.
    /// </summary>
    string ConvertToJson(HiidData hiidData, bool indented = false);

    HiidData ConvertToHiidData(string hiidJson, int esPlatformTargetUid);

    byte[] ConvertToHiidDataByteArray(string hiidJson, int esPlatformTargetUid);

    IReadOnlyCollection<string> TransformToChipNames(Version version, IReadOnlyCollection<string> hiidPropertyNames, int esPlatformTargetUid);
}
