/*
 * Converts one side's fitting and patient data to and from a fixed-size binary business-logic
 * record. Serialize first builds a BusinessLogicData snapshot from the selection and clinical
 * data, then writes a first block, up to four more blocks with one header, and any further blocks
 * with a reversed header. Each section type decides for itself whether it writes anything for a
 * given block index. Deserialize walks the same block order and fills a BusinessLogicData, which
 * SetBusinessLogicData then copies back into the selection and clinical objects for the chosen
 * side.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Syrora.AudiologyService;
    using Galmeria.Phoenix;

    public static class BusinessLogicDataConverter
    {
        /// <summary>
        /// Size of the serialized record: Serialize always returns exactly this many bytes, and the
        /// unused tail stays zero.
        /// </summary>
        private const int BlDataLimit = 500;

        // This is age threshold for MP1.2
        private const int AdultInMonthsMinimum = 216; // 18 years old

        /// <summary>
        /// Maps each rationale name to the one-byte code stored in the record; reading looks the
        /// name up from the code. Codes must stay unique, or the lookup in ReadStringCollection
        /// throws.
        /// </summary>
        private static readonly Dictionary<string, byte> RationalDictionary = new Dictionary<string, byte>
        {
            { "ZEN_ACTIVE", 0 },
            { "FVM.FittingRationale.DSL50aAdult", 1 },
            { "FVM.FittingRationale.DSL50aPaed", 2 },
            { "FVM.FittingRationale.NALNL2", 3 },
            { "FVM.FittingRationale.VACPlus", 4 },
            { "FVM.FittingRationale.NALNL1", 5 },
            { "FVM.FittingRationale.BernafitNL", 6 },
            { "FVM.FittingRationale.BernafitComfort", 7 },
            { "FVM.FittingRationale.NALNL1BC", 8 },
            { "FVM.FittingRationale.DSESP", 9 },
            { "FVM.FittingRationale.DSElin", 10 },
            { "FVM.FittingRationale.DSLBCAdult", 11 },
            { "FVM.FittingRationale.DSLBCPaed", 12 }
        };

        /// <summary>
        /// Header byte pairs: the first five blocks start with BlSignature1 then BlSignature2, and
        /// later blocks start with the two bytes swapped, so a reader can tell the two groups
        /// apart.
        /// </summary>
        public const byte BlSignature1 = 0x42;
        public const byte BlSignature2 = 0x4C;

        /// <summary>
        /// Builds the snapshot for one side and serializes it in a single call.
        /// </summary>
        public static byte[] Serialize(InstrumentSelectionData selectionData, ClinicalPatientData clinicalPatient, SoftwareVersion fittingSoftwareVersion, StrictSide side)
        {
            return BusinessLogicDataConverter.Serialize(BuildBusinessLogicData(selectionData, clinicalPatient, fittingSoftwareVersion, side));
        }

        /// <summary>
        /// Gathers only the given side's values from the sided containers, so a missing container
        /// or side gives null rather than an exception. Optional sections such as in-situ data,
        /// adaptation management and SSD stay null when their source is absent.
        /// </summary>
        private static BusinessLogicData BuildBusinessLogicData(InstrumentSelectionData selectionData, ClinicalPatientData clinicalPatient, SoftwareVersion fittingSoftwareVersion, StrictSide side)
        {
            var measuredAudiogramSide = clinicalPatient.MeasuredAudiograms?.Value(side);
            var realEarData = clinicalPatient.RealEarData?.Value(side);
            var inSituAudiogram = clinicalPatient.InSituAudiometry?.Audiogram?.Value(side);
            var useInSitu = clinicalPatient.InSituAudiometry?.UseInSituAudiogram ?? false;
            var rationales = new List<string>();
            var hasSSD = clinicalPatient.HasSSD?.Value(side);
            var isBCAudiogramExcluded = clinicalPatient.IsBCAudiogramExcluded?.Value(side) ?? false;
            var audibleContrastThreshold = clinicalPatient.AudibleContrastThreshold?.ActValue;
            var actModificationDate = clinicalPatient.AudibleContrastThreshold?.ModificationDate ??
                                      BusinessLogicDataAudibleContrastThreshold.MinimumActDateTime;

            // FittingRationals is given the same list instance that is filled further down, so the
            // later AddRange still ends up in the returned object.
            var businessLogicData = new BusinessLogicData()
            {
                AcousticsVerified = selectionData.AcousticsVerified,
                FittingRationals = rationales,
                FittingSoftwareVersion = fittingSoftwareVersion,
                Audiogram = new BusinessLogicDataAudiograms(),
                RealEarData = new BusinessLogicDataRealEar(),
                InSituData = GetInSituData(inSituAudiogram, useInSitu),
                AdaptationManagement = GetAdaptationManagement(selectionData.CompletedAutomaticAdaptation),
                HasSSDData = GetHasSSDData(hasSSD),
                IsBCAudiogramExcluded = new BusinessLogicDataIsBCAudiogramExcluded { IsBCAudiogramExcluded = isBCAudiogramExcluded }
            };

            // Audiogram - Defined as `Version 1` of the Block
            businessLogicData.Audiogram.InitializeFrom(measuredAudiogramSide);

            // Real Ear Measurement (REM) - Defined as `Version 1` of the Block
            businessLogicData.RealEarData.InitializeFrom(realEarData);

            // Program order is kept, because SetBusinessLogicData hands the rationales back to the
            // programs by position.
            if (selectionData.Programs?.ProgramSetups != null)
            {
                rationales.AddRange(selectionData.Programs.ProgramSetups.Select(program => program.RationaleName));
            }

            // The ACT section is attached only when ACT is the selected personalization method;
            // without a modification date, the minimum ACT date is used.
            if (clinicalPatient.SelectedPersonalizationMethod == PersonalizationMethod.ACT)
            {
                businessLogicData.AudibleContrastThreshold = new BusinessLogicDataAudibleContrastThreshold(audibleContrastThreshold, actModificationDate);
            }

            return businessLogicData;
        }

        /// <summary>
        /// The casts narrow the values: StartStep and EndStep must fit in -128..127, and
        /// TimePerStep must fit in the short range, to keep their values.
        /// </summary>
        private static BusinessLogicDataAdaptationManagement GetAdaptationManagement(AutomaticAdaptationInfo info)
        {
            if (info == null)
            {
                return null;
            }

            return new BusinessLogicDataAdaptationManagement()
            {
                StartStep = (sbyte)info.StartStep,
                EndStep = (sbyte)info.EndStep,
                TimePerStep = (short)info.TimePerStep
            };
        }

        /// <summary>
        /// A missing value gives a null section, which the SSD writer encodes as a false presence
        /// flag.
        /// </summary>
        private static BusinessLogicDataHasSSD GetHasSSDData(bool? hasSSD)
        {
            if (!hasSSD.HasValue)
            {
                return null;
            }

            return new BusinessLogicDataHasSSD() { HasSSD = hasSSD.Value };
        }

        // visible for testing
        public static void SetBusinessLogicData(ClinicalPatientData clinicalPatient, InstrumentSelectionData selectionData, StrictSide side, BusinessLogicData blData)
        {
            // Reverses BuildBusinessLogicData for one side: fields from blData overwrite the
            // selection and clinical data. When Programs is null, the method returns before the
            // audiogram, in-situ, SSD and real-ear data are touched.
            if (clinicalPatient == null)
            {
                throw new ArgumentNullException(nameof(clinicalPatient));
            }

            // Read before any assignment, so the stored audiogram set can serve as the base that
            // the block converts into.
            var measuredAudiograms = clinicalPatient.MeasuredAudiograms?.Value(side);

            selectionData.AcousticsVerified = blData.AcousticsVerified;

            var blockAdaptationManagement = blData.AdaptationManagement;
            if (blockAdaptationManagement == null)
            {
                selectionData.CompletedAutomaticAdaptation = null;
            }
            else
            {
                selectionData.CompletedAutomaticAdaptation = new AutomaticAdaptationInfo()
                {
                    StartStep = blockAdaptationManagement.StartStep,
                    EndStep = blockAdaptationManagement.EndStep,
                    TimePerStep = blockAdaptationManagement.TimePerStep
                };
            }

            // Rationales go back to the programs in order, so blData must hold at least as many as
            // there are program setups.
            var userRationales = blData.FittingRationals.ToArray();
            var userRationalIdx = 0;

            if (selectionData.Programs == null)
            {
                return;
            }

            foreach (var program in selectionData.Programs.ProgramSetups)
            {
                program.RationaleName = userRationales[userRationalIdx++];
            }

            // The BC exclusion flag is applied only together with a converted audiogram set,
            // because that flag belongs to the audiogram.
            var convertedAudiogramSet = blData.Audiogram?.ToAudiogramSet(measuredAudiograms);
            if (convertedAudiogramSet != null)
            {
                if (clinicalPatient.MeasuredAudiograms == null)
                {
                    clinicalPatient.MeasuredAudiograms = new Sideable<AudiogramSet>();
                }

                clinicalPatient.MeasuredAudiograms.Assign(side, convertedAudiogramSet);

                if (blData.IsBCAudiogramExcluded != null)
                {
                    clinicalPatient.IsBCAudiogramExcluded = clinicalPatient.IsBCAudiogramExcluded ?? new Sideable<bool>();
                    clinicalPatient.IsBCAudiogramExcluded.Assign(side, blData.IsBCAudiogramExcluded.IsBCAudiogramExcluded);
                }
            }

            // Always called, even with a null block: a missing in-situ section then clears that
            // side's in-situ audiogram.
            SetInSituData(clinicalPatient, blData.InSituData, side);

            if (blData.HasSSDData != null)
            {
                if (clinicalPatient.HasSSD == null)
                {
                    clinicalPatient.HasSSD = new Sideable<bool>();
                }

                clinicalPatient.HasSSD.Assign(side, blData.HasSSDData.HasSSD);
            }

            SetRealEarData(clinicalPatient, side, blData);
        }

        /// <summary>
        /// With no ACT value, the stored ACT data is reset and the method becomes None. Otherwise
        /// the data is copied, and the method is changed only when the instrument reported an ACT
        /// value on either side.
        /// </summary>
        public static void SetAudibleContrastThreshold(ClinicalPatientData clinicalPatient, AudibleContrastThresholdData actData, bool anyActFromHi /* either side */)
        {
            if (actData?.ActValue == null)
            {
                clinicalPatient.AudibleContrastThreshold = new AudibleContrastThresholdData();
                clinicalPatient.SelectedPersonalizationMethod = PersonalizationMethod.None;
            }
            else
            {
                clinicalPatient.AudibleContrastThreshold = actData.Copy();
                if (anyActFromHi)
                {
                    // Examples: 200 months gives None, while 216 months gives ACT; a negative age
                    // is not counted as below adult, so it also gives ACT.
                    var belowAdult = clinicalPatient.AgeInMonths < AdultInMonthsMinimum && clinicalPatient.AgeInMonths >= 0;

                    // only adults have ACT backup
                    clinicalPatient.SelectedPersonalizationMethod =
                        belowAdult
                            ? PersonalizationMethod.None
                            : PersonalizationMethod.ACT;
                }
            }
        }

        /// <summary>
        /// The side's existing real-ear data is passed into the conversion as its base, and the
        /// sided container is created only when there is something to assign.
        /// </summary>
        private static void SetRealEarData(ClinicalPatientData clinicalPatient, StrictSide side, BusinessLogicData blData)
        {
            if (clinicalPatient == null)
            {
                return;
            }

            var realEarData = clinicalPatient.RealEarData?.Value(side);
            var convertedRealEarData = blData.RealEarData?.ToRealEarData(realEarData);
            if (convertedRealEarData != null)
            {
                if (clinicalPatient.RealEarData == null)
                {
                    clinicalPatient.RealEarData = new Sideable<RealEarData>();
                }

                clinicalPatient.RealEarData.Assign(side, convertedRealEarData);
            }
        }

        /// <summary>
        /// Writes the blocks in a fixed order; the reader depends on this exact order and byte
        /// layout. Any exception is printed and then rethrown.
        /// </summary>
        public static byte[] Serialize(BusinessLogicData blData)
        {
            try
            {
                byte[] ret = null;
                // Number of blocks to emit: blocks 1 to 4 are written only while below this count,
                // and blocks from 5 on only while also below the length of BlockVersion.
                var requestSize = blData.RequestNumberOfBlocks();

                using (var memoryStream = new MemoryStream(BlDataLimit))
                using (var writer = new BinaryWriter(memoryStream))
                {
                    // Block 0 holds the acoustics flag, the rationale codes, the software version,
                    // the audiogram and the real-ear data, in that order.
                    var block = 0; // Version 1
                    var version = BusinessLogicData.BlockVersion[block];
                    WriteBlockHeader(writer, version);
                    writer.Write(blData.AcousticsVerified);
                    Write(writer, blData.FittingRationals, RationalDictionary);
                    Write(writer, blData.FittingSoftwareVersion);

                    blData.Audiogram.Write(writer, block, version);

                    blData.RealEarData.Write(writer, block, version);

                    block = 1; // Version 2
                    // All four section writers are called for every block, and each writes bytes
                    // only for its own block index; for example, in-situ data is written only at
                    // index 2, and SSD data only at index 4.
                    while (block < requestSize && block < 5)
                    {
                        version = BusinessLogicData.BlockVersion[block];
                        WriteBlockHeader(writer, version);

                        blData.RealEarData.Write(writer, block, version);
                        blData.InSituData?.Write(writer, block, version);
                        blData.AdaptationManagement?.Write(writer, block, version);
                        // HasSSDData may be null here: its Write is an extension method that
                        // encodes null as a false flag.
                        blData.HasSSDData.Write(writer, block, version);

                        block++;
                    }

                    // Each signature is followed by different block versions. To ensure backwards compatibility,
                    // use a different start signature after version 4, continue writing in a new loop
                    // using descending signature order.
                    block = 5; // Version 5
                    // Starting at index 5, the header is written with the bytes reversed, so the
                    // reader's first loop stops after index 4 and the second loop takes over.
                    while (block < requestSize && block < BusinessLogicData.BlockVersion.Length)
                    {
                        version = BusinessLogicData.BlockVersion[block];
                        WriteBlockHeader2(writer, version);

                        blData.IsBCAudiogramExcluded.Write(writer, block, version);
                        blData.AudibleContrastThreshold.Write(writer, block, version);

                        block++;
                    }

                    memoryStream.Flush();

                    // GetBuffer exposes the whole underlying array, and the stream was created
                    // with exactly BlDataLimit capacity. Copying a fixed length therefore always
                    // gives a 500-byte result with zero padding after the written data.
                    ret = new byte[BlDataLimit];
                    System.Array.Copy(memoryStream.GetBuffer(), ret, BlDataLimit);
                }

                return ret;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Three bytes: BlSignature1, BlSignature2, then the block version.
        /// </summary>
        private static void WriteBlockHeader(BinaryWriter writer, byte blockVersion)
        {
            writer.Write(BlSignature1);
            writer.Write(BlSignature2);
            writer.Write(blockVersion);
        }

        /// <summary>
        /// The same three-byte layout with the signature bytes reversed, used for block index 5 and
        /// above.
        /// </summary>
        private static void WriteBlockHeader2(BinaryWriter writer, byte blockVersion)
        {
            writer.Write(BlSignature2);
            writer.Write(BlSignature1);
            writer.Write(blockVersion);
        }

        /// <summary>
        /// Layout is one count byte followed by one code per name. A name missing from the
        /// dictionary throws KeyNotFoundException, and the count must not exceed 255.
        /// </summary>
        private static void Write(BinaryWriter writer, IEnumerable<string> stringCollection, IReadOnlyDictionary<string, byte> dictionary)
        {
            var rationales = stringCollection.ToArray();
            writer.Write((byte)rationales.Length);
            foreach (var rationale in rationales)
            {
                writer.Write(dictionary[rationale]);
            }
        }

        /// <summary>
        /// Each part is stored as a 16-bit integer, so Convert.ToInt16 throws for parts above
        /// 32767. The prerelease text itself is reduced to a single flag.
        /// </summary>
        private static void Write(BinaryWriter writer, SoftwareVersion softwareVersion)
        {
            // If prerelease is not empty, it equals to a pre-release version
            var preReleaseVersion = !string.IsNullOrEmpty(softwareVersion.Prerelease);

            writer.Write(System.Convert.ToInt16(softwareVersion.MajorVersion));
            writer.Write(System.Convert.ToInt16(softwareVersion.MinorVersion));
            writer.Write(System.Convert.ToInt16(softwareVersion.PatchVersion));
            writer.Write(preReleaseVersion);
        }

        /// <summary>
        /// Returns null when the first header is not found, and throws when a block's version is
        /// newer than the one known for its index. The zero padding after the written data makes
        /// header checks fail, which ends the loops.
        /// </summary>
        public static BusinessLogicData Deserialize(byte[] halData)
        {
            var bl = new BusinessLogicData();

            using (var memoryStream = new MemoryStream(halData))
            using (var reader = new BinaryReader(memoryStream))
            {
                var block = 0;
                var version = byte.MinValue;
                if (!ReadHeader(reader, out version))
                {
                    return null;
                }

                // Older versions are accepted, and each section reader gets the version so it can
                // handle them.
                if (version > BusinessLogicData.BlockVersion[block])
                {
                    throw new InvalidDataException("Unknown data version");
                }

                bl.AcousticsVerified = reader.ReadBoolean();
                bl.FittingRationals = ReadStringCollection(reader, RationalDictionary, version);
                bl.FittingSoftwareVersion = ReadSoftwareVersion(reader, version);

                BusinessLogicDataAudiograms.Read(reader, block, version, bl);

                BusinessLogicDataRealEar.Read(reader, block, version, bl);

                block = 1;
                // The block count is checked first, so once blocks 1 to 4 have been read,
                // ReadHeader is not called and no bytes are consumed before the reversed-header
                // loop starts.
                while (block < 5 && ReadHeader(reader, out version))
                {
                    if (version > BusinessLogicData.BlockVersion[block])
                    {
                        throw new InvalidDataException("Unknown data version");
                    }

                    BusinessLogicDataRealEar.Read(reader, block, version, bl);

                    BusinessLogicDataInSituAudiometry.Read(reader, block, version, bl);

                    BusinessLogicDataAdaptationManagement.Read(reader, block, version, bl);

                    BusinessLogicDataHasSSD.Read(reader, block, version, bl);

                    block++;
                }

                // Each signature is followed by different block versions. To ensure backwards compatibility,
                // use a different start signature after version 4, continue reading in a new loop
                // using descending signature order.
                block = 5; // Version 5
                while (block < BusinessLogicData.BlockVersion.Length && ReadHeader2(reader, out version))
                {
                    if (version > BusinessLogicData.BlockVersion[block])
                    {
                        throw new InvalidDataException("Unknown data version");
                    }

                    BusinessLogicDataIsBCAudiogramExcluded.Read(reader, block, version, bl);
                    BusinessLogicDataAudibleContrastThreshold.Read(reader, block, version, bl);
                    block++;
                }
            }

            return bl;
        }

        /// <summary>
        /// Consumes one or two bytes even when it returns false, and leaves version at zero in that
        /// case.
        /// </summary>
        private static bool ReadHeader(BinaryReader reader, out byte version)
        {
            version = byte.MinValue;
            if (reader.ReadByte() != BlSignature1)
            {
                return false;
            }

            if (reader.ReadByte() != BlSignature2)
            {
                return false;
            }

            version = reader.ReadByte();
            return true;
        }

        /// <summary>
        /// Same as ReadHeader, but expects the two signature bytes in reversed order.
        /// </summary>
        private static bool ReadHeader2(BinaryReader reader, out byte version)
        {
            version = byte.MinValue;
            if (reader.ReadByte() != BlSignature2)
            {
                return false;
            }

            if (reader.ReadByte() != BlSignature1)
            {
                return false;
            }

            version = reader.ReadByte();
            return true;
        }

        /// <summary>
        /// Single throws when a code has no dictionary entry, so an unknown rationale code stops
        /// deserialization.
        /// </summary>
        private static IEnumerable<string> ReadStringCollection(BinaryReader reader, Dictionary<string, byte> dictionary, byte version)
        {
            var rationals = new string[reader.ReadByte()];
            for (var i = 0; i < rationals.Length; i++)
            {
                var stringCode = reader.ReadByte();
                var rationalKey = dictionary.Single(e => e.Value == stringCode).Key;
                rationals[i] = rationalKey;
            }

            return rationals;
        }

        /// <summary>
        /// Mirrors the writer: three 16-bit parts and a flag. Only the prerelease flag survives the
        /// round trip, not the original text.
        /// </summary>
        private static SoftwareVersion ReadSoftwareVersion(BinaryReader reader, byte version)
        {
            SoftwareVersion softwareVersion = new SoftwareVersion
            {
                MajorVersion = System.Convert.ToInt32(reader.ReadInt16()),
                MinorVersion = System.Convert.ToInt32(reader.ReadInt16()),
                PatchVersion = System.Convert.ToInt32(reader.ReadInt16())
            };

            // If this boolean is true, the prerelease string is filled with some value to preserve
            // the version as a prerelease version.
            if (reader.ReadBoolean())
            {
                softwareVersion.Prerelease = "Prerelease";
            }

            return softwareVersion;
        }

        /// <summary>
        /// Fills the caller's array in place and returns it; the array's length decides how many
        /// signed bytes are read.
        /// </summary>
        public static sbyte[] ReadCurveValues(sbyte[] curveValues, BinaryReader reader)
        {
            for (var i = 0; i < curveValues.Count(); i++)
            {
                curveValues[i] = reader.ReadSByte();
            }

            return curveValues;
        }
        /// <summary>
        /// Returns null when the side has no in-situ audiogram, so Serialize skips the section and
        /// the reader sees the next header instead.
        /// </summary>
        private static BusinessLogicDataInSituAudiometry GetInSituData(Audiogram inSituAudiogram, bool useInSitu)
        {
            if (inSituAudiogram == null)
            {
                return null;
            }

            var inSituData = new BusinessLogicDataInSituAudiometry { Audiogram = new BusinessLogicDataAudiogram() };
            inSituData.Audiogram.InitializeFrom(inSituAudiogram);
            inSituData.UseInSitu = useInSitu;
            return inSituData;
        }

        /// <summary>
        /// Ensures the in-situ container exists, then either clears this side or copies the block's
        /// audiogram into it. UseInSituAudiogram is a single flag for both sides, so the last side
        /// applied wins.
        /// </summary>
        private static void SetInSituData(ClinicalPatientData clinicalPatient, BusinessLogicDataInSituAudiometry blInSituData, StrictSide side)
        {
            if (clinicalPatient.InSituAudiometry == null)
            {
                clinicalPatient.InSituAudiometry = new InSituAudiometryData
                {
                    Audiogram = new Sideable<Audiogram>(),
                    UseInSituAudiogram = false
                };
            }

            var inSituData = clinicalPatient.InSituAudiometry;
            // With no block, only this side's audiogram is cleared, but the shared use flag is
            // turned off.
            if (blInSituData == null)
            {
                inSituData.Audiogram?.Assign(side, null);
                inSituData.UseInSituAudiogram = false;
                return;
            }

            if (inSituData.Audiogram == null)
            {
                inSituData.Audiogram = new Sideable<Audiogram>();
            }

            inSituData.Audiogram.Assign(side, blInSituData.Audiogram?.ToAudiogram());
            inSituData.UseInSituAudiogram = blInSituData.UseInSitu;
        }

        /// <summary>
        /// These overloads wrap a value in the matching property type, keyed by its path; for a
        /// Dictionary, Add throws when that path is already present.
        /// </summary>
        public static void AddProperty(this IDictionary<string, PropertyBase> properties, string path, string value)
        {
            properties.Add(path, new StringProperty(path, value));
        }

        public static void AddProperty(this IDictionary<string, PropertyBase> properties, string path, Version value)
        {
            properties.Add(path, new VersionProperty(path, value));
        }

        public static void AddProperty(this IDictionary<string, PropertyBase> properties, string path, DateTime value)
        {
            properties.Add(path, new DateTimeProperty(path, value));
        }

        public static void AddProperty(this IDictionary<string, PropertyBase> properties, string path, int value)
        {
            properties.Add(path, new IntProperty(path, value));
        }

        public static void AddProperty(this IDictionary<string, PropertyBase> properties, string path, int[] value)
        {
            properties.Add(path, new VectorIntProperty(path, value));
        }
    }
}
