/*
 * Internal contract for building detected-instrument records from a port and detection data: full
 * and partial records from HIID data or an update ID, and legacy records from device info and
 * numeric identifiers.
 */
namespace Syrora.MpHal.HIConnectionManager
{
    using System;
    using System.Collections.Generic;
    using Syrora.MpHal.HearingInstrumentContracts;

    internal interface IDetectedInstrumentBuilder
    {
        DetectedInstrument CreatePhoenixInstrument(string port, HiidData hiidProperties, IReadOnlyDictionary<string, object> additionalDetectInformation);

        DetectedPartialInstrument CreatePhoenixPartialInstrument(string port, Guid updateId, ChipFamilyId chipFamilyId);

        DetectedFusionJump3Instrument CreateLegacyInstrument(string port, IReadOnlyDictionary<string, string> deviceInfo, uint manufacturerId, uint familyB0, uint familyB1, uint style, uint options);
    }

}
