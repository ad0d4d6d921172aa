/*
 * Converts HIID selection data to and from a fixed bit layout. Serialize runs the HIID through the
 * transformation engine to get chip-level values for the earpiece data and fitted side, and reads
 * the remaining fields straight from HIID properties. Deserialize reads the same fields in the
 * same order and widths, sends only the chip-level values back through the engine, and then
 * overwrites the direct fields on a copy of the result. Nothing in the stream marks field
 * boundaries, so any change to a width or to the order must be made in both methods.
 */
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal class DeviceSelectionSerializerV1 : IDeviceSelectionSerializer
    {
        /// <summary>
        /// Password slots are fixed at 8 four-bit values, so the password block is always 32 bits
        /// whatever the actual password length.
        /// </summary>
        private const int FittingPasswordLength = 8;
        /// <summary>
        /// The companion serial number is packed as a 28-bit value below a 4-bit digit count, which
        /// makes a 32-bit field.
        /// </summary>
        private const int BitsInSingleSerialNumber = 28;
        private const int LengthMarketingOperativeSelectionKeyCompanionComponentIdKey = 4;
        /// <summary>
        /// Length argument passed to both WriteUtf8String and ReadUtf8String for the wireless
        /// device name, so both sides agree on the field size.
        /// </summary>
        private const int LengthWirelessData = 22;

        private readonly IHiidTransformationEngine hiidTransformationEngine;
        private readonly IHiidDataUpdater hiidDataUpdater;

        public DeviceSelectionSerializerV1(IHiidTransformationEngine hiidTransformationEngine, IHiidDataUpdater hiidDataUpdater)
        {
            ArgumentNullException.ThrowIfNull(hiidTransformationEngine, nameof(hiidTransformationEngine));

            this.hiidTransformationEngine = hiidTransformationEngine;
            this.hiidDataUpdater = hiidDataUpdater;
        }

        /// <summary>
        /// Serializes an HiidData into an HA3 datagram and then writes it to an HA3 writer.
        /// </summary>
        /// <param name="writer">The writer to write the serialized bytes to.</param>
        /// <param name="hiidData">The HiidData to be serialized.</param>
        /// <param name="esPlatformTargetUid">The civ (ES) platform target ID for lookup the correct platform target uid dependent HIID values.</param>
        public void Serialize(IBitWriter writer, HiidData hiidData, int esPlatformTargetUid)
        {
            ArgumentNullException.ThrowIfNull(writer, nameof(writer));
            ArgumentNullException.ThrowIfNull(hiidData, nameof(hiidData));

            var chipDict = this.hiidTransformationEngine.TransformToChip(hiidData, esPlatformTargetUid).ToDictionary(p => p.Name, p => (object)p.Value);

            // Five earpiece fields at 8 bits each make up the first 40 bits of the layout.
            var eimDataEarPiece = (int)chipDict["hiid_pack.eim_data_xble.EarPiece"];
            writer.WriteBits(eimDataEarPiece, 8);
            var eimDataHook = (int)chipDict["hiid_pack.eim_data_xble.Hook"];
            writer.WriteBits(eimDataHook, 8);
            var eimDataVent = (int)chipDict["hiid_pack.eim_data_xble.Vent"];
            writer.WriteBits(eimDataVent, 8);
            var eimDataTubing = (int)chipDict["hiid_pack.eim_data_xble.Tubing"];
            writer.WriteBits(eimDataTubing, 8);
            var eimDataFittingLevelAcoustics = (int)chipDict["hiid_pack.eim_data_xble.FittingLevelAcoustics"];
            writer.WriteBits(eimDataFittingLevelAcoustics, 8);

            var fittedPassword = this.hiidDataUpdater.GetPropertyOrFail<string>(hiidData, "HIID.ApplicationStagingInfo.FittingPassword");
            var fittedPasswordByteLength = fittedPassword.Length;

            // The actual length goes into 4 bits ahead of the fixed 8 slots so that Deserialize
            // can drop the padding. A password longer than 8 makes the Repeat count negative,
            // which throws ArgumentOutOfRangeException.
            writer.WriteBits(fittedPasswordByteLength, 4);
            // Pads with '0' characters up to 8. For a 3-character password 5 are appended, so the
            // loop always writes 8 slots of 4 bits.
            fittedPassword += string.Concat(Enumerable.Repeat(0, FittingPasswordLength - fittedPasswordByteLength));
            foreach (var c in fittedPassword)
            {
                writer.WriteBits(c, 4);
            }

            // The expiry date is stored as its raw 64-bit tick count, and Deserialize rebuilds it
            // with new DateTime(ticks), so the DateTimeKind is not kept.
            var fittingPasswordExpireTicks = this.hiidDataUpdater.GetPropertyOrFail<DateTime>(hiidData, "HIID.ApplicationStagingInfo.FittingPasswordExpiryDate").Ticks;
            writer.WriteBits(fittingPasswordExpireTicks, 64);

            var fittedSide = (int)chipDict["hiid_pack.application_staging_xble.FittedSide"];
            writer.WriteBits(fittedSide, 8);

            var eimProductModelKeyGainReduction = this.hiidDataUpdater.GetPropertyOrFail<int>(hiidData, "HIID.EIMProductModelKey.GainReduction");
            writer.WriteBits(eimProductModelKeyGainReduction, 8);

            var marketingOperativeSelectionKeyCompanionComponentIdKey = this.hiidDataUpdater.GetPropertyOrFail<string>(hiidData, "HIID.SerialNumbers.companion_serial_number");
            // Only a string that parses as a positive unsigned integer is packed. Empty,
            // non-numeric or "0" input writes 32 zero bits, which reads back as an empty string.
            if (uint.TryParse(marketingOperativeSelectionKeyCompanionComponentIdKey, out var compType) && compType > 0)
            {
                // Keeps the low 28 bits as the number and puts the string length in the bits
                // above, so leading zeros survive: "0042" becomes 42 | (4 << 28) and reads back
                // with format D4 as "0042".
                compType &= (1U << BitsInSingleSerialNumber) - 1;
                compType |= (uint)marketingOperativeSelectionKeyCompanionComponentIdKey.Length << BitsInSingleSerialNumber;
                writer.WriteBits(compType, LengthMarketingOperativeSelectionKeyCompanionComponentIdKey + BitsInSingleSerialNumber);
            }
            else
            {
                compType = 0;
                writer.WriteBits(compType, LengthMarketingOperativeSelectionKeyCompanionComponentIdKey + BitsInSingleSerialNumber);
            }

            // These two fields are read with the plain Properties indexer and a cast, so a missing
            // key throws KeyNotFoundException and a value of the wrong type throws
            // InvalidCastException.
            writer.WriteVersion((Version)hiidData.Properties["HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion"]);

            writer.WriteUtf8String((string)hiidData.Properties["HIID.Wireless.gap_device_name"], LengthWirelessData);
        }

        /// <summary>
        /// Deserializes an StorageRepresentation Fitting data into an HA3 datagram and then into a knowns properties dictionary (HIID).
        /// </summary>
        /// <param name="reader">The reader to read bytes from.</param>
        /// <param name="byteLength">The number of bytes to read.</param>
        /// <param name="hiidVersion">The version of HIID (only for logging).</param>
        /// <param name="esPlatformTargetUid">The civ (ES) platform target ID for lookup the correct platform target uid dependent HIID values.</param>
        /// <returns>An HiidData with deserialized data.</returns>
        public HiidData Deserialize(IBitReader reader, int byteLength, Version hiidVersion, int esPlatformTargetUid)
        {
            ArgumentNullException.ThrowIfNull(reader, nameof(reader));

            // Every read or conversion failure is wrapped in an InvalidOperationException that
            // names byteLength. byteLength is used only for that message, because the reads follow
            // the fixed field widths.
            try
            {
                var eimDataEarPiece = (int)reader.ReadBitsAsLong(8);
                var eimDataHook = (int)reader.ReadBitsAsLong(8);
                var eimDataVent = (int)reader.ReadBitsAsLong(8);
                var eimDataTubing = (int)reader.ReadBitsAsLong(8);
                var eimDataFittingLevelAcoustics = (int)reader.ReadBitsAsLong(8);

                // Reads back the 4-bit length, then always reads all 8 slots so the reader stays
                // aligned even for short passwords.
                var fittedPasswordByteLength = (int)reader.ReadBitsAsLong(4);
                var fittedPasswordSerialized = new List<int>(FittingPasswordLength);
                for (var i = 0; i < FittingPasswordLength; i++)
                {
                    fittedPasswordSerialized.Add((int)reader.ReadBitsAsLong(4));
                }

                // Keeps only the first length slots. string.Concat below joins their decimal text,
                // so slot values 1, 2, 3 with length 3 give "123".
                var fittedPassword = fittedPasswordSerialized.Take(fittedPasswordByteLength);

                var fittingPasswordExpireTicks = reader.ReadBitsAsLong(64);

                var fittedSide = (int)reader.ReadBitsAsLong(8);

                var eimProductModelKeyGainReduction = (int)reader.ReadBitsAsLong(8);

                // Read complete compType full payload.
                var compType = (uint)reader.ReadBitsAsLong(LengthMarketingOperativeSelectionKeyCompanionComponentIdKey + BitsInSingleSerialNumber);

                // Unpack marketingOperativeSelectionKeyCompanionComponentIdKey.
                var serialNumber = compType & ((1U << BitsInSingleSerialNumber) - 1);
                // The upper 4 bits give the digit count. A count of 0 means no serial was written
                // and yields an empty string rather than "0".
                var serialNumberLength = (int)((compType >> BitsInSingleSerialNumber) & ((1U << LengthMarketingOperativeSelectionKeyCompanionComponentIdKey) - 1));
                var eimMarketingOperativeSelectionKeyCompanionComponentIdKeyOmtype = serialNumberLength == 0 ? string.Empty : serialNumber.ToString("D" + serialNumberLength.ToString(), System.Globalization.CultureInfo.InvariantCulture);

                // By this point 188 bits have been read: 40 for the earpiece data, 4 + 32 for the
                // password, 64 for the expiry, 8 each for side and gain, and 32 for the serial.
                var fittingApplicationMinimumVersion = reader.ReadVersion();

                var eimWirelessGapDeviceName = reader.ReadUtf8String(LengthWirelessData);

                var namedProperties = new Dictionary<string, object>
                {
                    { "hiid_pack.eim_data_xble.EarPiece", eimDataEarPiece },
                    { "hiid_pack.eim_data_xble.Hook", eimDataHook },
                    { "hiid_pack.eim_data_xble.Vent", eimDataVent },
                    { "hiid_pack.eim_data_xble.Tubing", eimDataTubing },
                    { "hiid_pack.eim_data_xble.FittingLevelAcoustics", eimDataFittingLevelAcoustics },
                    { "hiid_pack.application_staging_xble.FittedSide", fittedSide },
                };

                // Only the six chip-level fields go through the engine. The other fields are
                // assigned directly afterwards, which replaces any value the engine produced for
                // those keys.
                var hiidData = this.hiidTransformationEngine.TransformToHiidData(hiidVersion, namedProperties, esPlatformTargetUid);

                var properties = hiidData.DeepCopyHiid();

                // Standard Hiid
                properties["HIID.ApplicationStagingInfo.FittingPassword"] = string.Concat(fittedPassword);
                properties["HIID.ApplicationStagingInfo.FittingPasswordExpiryDate"] = new DateTime(fittingPasswordExpireTicks);
                properties["HIID.EIMProductModelKey.GainReduction"] = eimProductModelKeyGainReduction;

                properties["HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion"] = fittingApplicationMinimumVersion;
                properties["HIID.SerialNumbers.companion_serial_number"] = eimMarketingOperativeSelectionKeyCompanionComponentIdKeyOmtype;
                properties["HIID.Wireless.gap_device_name"] = eimWirelessGapDeviceName;

                var container = new HiidData()
                {
                    Version = hiidData.Version,
                    Properties = properties
                };

                return container;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to read {0} bytes from fitting data device selection", byteLength), ex);
            }
        }
    }
}
