/*
 * Holds real-ear measurement data in a flat, serializable form and moves it between a binary block
 * stream and the RealEarData model. InitializeFrom fills the fields from a RealEarData, or from
 * defaults when given null. Write emits block 0 (origins, angle, setup, two dates and the two
 * measured curves) and block 1 (the auto-fit correction and its date), and the static Read
 * rebuilds the fields in the same order into a BusinessLogicData. ToRealEarData goes the other
 * way: it merges stored curves into a model only where they carry data, and for the measurements
 * only where they are also newer. Throughout, an array whose values are all -128 counts as holding
 * no data.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    [Serializable]
    [DataContract]
    public class BusinessLogicDataRealEar
    {
        [DataMember]
        public SByte OriginRECD { get; set; }

        [DataMember]
        public SByte OriginREUG { get; set; }

        [DataMember]
        public SByte FreeFieldAngle { get; set; }

        /// <summary>
        /// Curve bytes made by SpectrumToByteArray; if every element is -128, ToRealEarData treats
        /// the curve as not measured.
        /// </summary>
        [DataMember]
        public SByte[] MeasuredRECD { get; set; }

        [DataMember]
        public SByte[] MeasuredREUG { get; set; }

        /// <summary>
        /// Kept as UTC ticks; ToRealEarData turns them back into local DateTime values before
        /// comparing.
        /// </summary>
        [DataMember]
        public Int64 ModificationDateRECD { get; set; }

        [DataMember]
        public Int64 ModificationDateREUG { get; set; }

        [DataMember]
        public SByte RECDMeasurementSetup { get; set; }

        [DataMember]
        public SByte[] AutoFitCorrection { get; set; }

        [DataMember]
        public Int64 REAGModificationDate { get; set; }

        // Constants
        private const int RECDBlockVersion = 0;
        private const int ReagBlockVersion = 1;

        /// <summary>
        /// Writes only the block chosen by blockIndex: 0 writes the RECD/REUG block, 1 writes the
        /// REAG block, and any other index writes nothing. The byte order here is the exact order
        /// Read consumes, so the two methods must change together.
        /// </summary>
        public void Write(BinaryWriter writer, int blockIndex, byte blockVersion)
        {
            switch (blockIndex)
            {
                case RECDBlockVersion:
                    {
                        writer.Write(OriginRECD);
                        writer.Write(OriginREUG);
                        writer.Write(FreeFieldAngle);
                        writer.Write(RECDMeasurementSetup);
                        // BitConverter.GetBytes gives the 8 bytes in the machine's byte order,
                        // which BitConverter.ToInt64 in Read reverses on the same kind of machine.
                        BitConverter.GetBytes(ModificationDateRECD).ForEach(b => writer.Write(b));
                        BitConverter.GetBytes(ModificationDateREUG).ForEach(b => writer.Write(b));
                        // Curves are written element by element with no length prefix, so the
                        // reader must already know each curve's size.
                        MeasuredRECD.ForEach(b => writer.Write(b));
                        MeasuredREUG.ForEach(b => writer.Write(b));
                        break;
                    }
                case ReagBlockVersion:
                    {
                        // Block 1 needs a non-null AutoFitCorrection; HighestBlockNumber tells
                        // callers whether this block holds data.
                        AutoFitCorrection.ForEach(b => writer.Write(b));
                        BitConverter.GetBytes(REAGModificationDate).ForEach(b => writer.Write(b));
                        break;
                    }
            }
        }

        /// <summary>
        /// Index 0 replaces data.RealEarData with a new instance, while index 1 updates the
        /// existing one. Block 0 must therefore be read before block 1.
        /// </summary>
        public static void Read(BinaryReader reader, int blockIndex, byte blockVersion, BusinessLogicData data)
        {
            switch (blockIndex)
            {
                case RECDBlockVersion:
                    {
                        BusinessLogicDataRealEar realEarData = new BusinessLogicDataRealEar();
                        // Sets every field to its default and allocates the curve arrays that
                        // ReadCurveValues receives below.
                        realEarData.InitializeFrom(null);
                        // Attached before any field is read, so data.RealEarData already points at
                        // the new instance if a later read throws.
                        data.RealEarData = realEarData;

                        realEarData.OriginRECD = reader.ReadSByte();
                        realEarData.OriginREUG = reader.ReadSByte();
                        realEarData.FreeFieldAngle = reader.ReadSByte();
                        realEarData.RECDMeasurementSetup = reader.ReadSByte();
                        // ReadBytes(8) matches the eight bytes written per date in Write.
                        realEarData.ModificationDateRECD = BitConverter.ToInt64(reader.ReadBytes(8), 0);
                        realEarData.ModificationDateREUG = BitConverter.ToInt64(reader.ReadBytes(8), 0);
                        var realEarDataFromReader = realEarData;
                        BusinessLogicDataConverter.ReadCurveValues(realEarDataFromReader.MeasuredRECD, reader);
                        BusinessLogicDataConverter.ReadCurveValues(realEarDataFromReader.MeasuredREUG, reader);


                        break;
                    }
                case ReagBlockVersion:
                    {
                        // Depends on data.RealEarData having been set by an earlier block 0 read.
                        BusinessLogicDataConverter.ReadCurveValues(data.RealEarData.AutoFitCorrection, reader);
                        data.RealEarData.REAGModificationDate = BitConverter.ToInt64(reader.ReadBytes(8), 0);
                        break;
                    }
            }
        }

        /// <summary>
        /// Example: an AutoFitCorrection that is null or all -128 gives 1, so only block 0 is
        /// needed. Any other value gives 2, so block 1 is also written.
        /// </summary>
        public int HighestBlockNumber
        {
            get
            {
                return AutoFitCorrection != null && !AutoFitCorrection.All(e => e == -128) ? 2 : 1;
            }
        }

        /// <summary>
        /// Every field is first reset to its default: origins 1, angle and setup 0, dates at
        /// DateTime.MinValue as UTC ticks, and curves from SpectrumToByteArray(null). Groups are
        /// then overwritten from realEarData where present, so passing null gives a fully default
        /// instance.
        /// </summary>
        public void InitializeFrom(RealEarData realEarData)
        {
            ModificationDateRECD = DateTime.MinValue.ToUniversalTime().Ticks;
            ModificationDateREUG = DateTime.MinValue.ToUniversalTime().Ticks;
            this.RECDMeasurementSetup = 0;
            FreeFieldAngle = 0;
            OriginRECD = 1;
            OriginREUG = 1;
            MeasuredRECD = BusinessLogicDataAudiogram.SpectrumToByteArray(null);
            MeasuredREUG = BusinessLogicDataAudiogram.SpectrumToByteArray(null);
            REAGModificationDate = DateTime.MinValue.ToUniversalTime().Ticks;
            AutoFitCorrection = BusinessLogicDataAudiogram.SpectrumToByteArray(null);

            // Setup and angle are copied whenever a source exists, even if it has no curves.
            if (realEarData != null)
            {
                this.RECDMeasurementSetup = (SByte)realEarData.RECDMeasurementSetup;
                FreeFieldAngle = (SByte)realEarData.FreeFieldAngle;
            }

            // The RECD curve, its origin and its date move together only when the source has a
            // RECD curve; otherwise all three keep their defaults.
            if (realEarData?.MeasuredRECD != null)
            {
                MeasuredRECD = BusinessLogicDataAudiogram.SpectrumToByteArray(realEarData.MeasuredRECD);
                OriginRECD = (SByte)realEarData.DataOriginRECD;
                ModificationDateRECD = realEarData.ModificationDateRECD.ToUniversalTime().Ticks;
                this.RECDMeasurementSetup = (SByte)realEarData.RECDMeasurementSetup; // We KNOW this is a valid cast
            }

            if (realEarData?.MeasuredREUG != null)
            {
                MeasuredREUG = BusinessLogicDataAudiogram.SpectrumToByteArray(realEarData.MeasuredREUG);
                OriginREUG = (SByte)realEarData.DataOriginREUG;
                ModificationDateREUG = realEarData.ModificationDateREUG.ToUniversalTime().Ticks;
            }

            // The correction and its REAG date are likewise copied only together.
            if (realEarData?.Correction != null)
            {
                AutoFitCorrection = BusinessLogicDataAudiogram.SpectrumToByteArray(realEarData?.Correction);
                REAGModificationDate = realEarData.REAGModificationDate.ToUniversalTime().Ticks;
            }

        }
        /// <summary>
        /// With remData null and both curves all -128, returns null. Otherwise it starts from a new
        /// RealEarData with unknown origins, or from a copy of remData, and merges the stored data
        /// into it.
        /// </summary>
        public RealEarData ToRealEarData(RealEarData remData)
        {
            RealEarData realEarData;
            if (remData == null)
            {
                if (MeasuredRECD.All(v => v == -128) && MeasuredREUG.All(v => v == -128))
                {
                    return null;
                }
                realEarData = new RealEarData
                {
                    FreeFieldAngle = (FreeFieldAngle)FreeFieldAngle,
                    DataOriginRECD = RealEarDataOrigin.UnknownOrigin,
                    DataOriginREUG = RealEarDataOrigin.UnknownOrigin
                };
            }
            else realEarData = remData.Copy();

            // Ticks are stored as UTC and converted to local time so they compare against the
            // model's dates.
            var recdDate = new DateTime(ModificationDateRECD, DateTimeKind.Utc).ToLocalTime();
            var reugDate = new DateTime(ModificationDateREUG, DateTimeKind.Utc).ToLocalTime();

            // RECD is replaced only when the stored curve has data and a newer date. Example:
            // model date 10:00 and stored date 11:00 local means the stored curve, origin, date
            // and setup win; a stored date of 09:00 keeps the model's values.
            if (MeasuredRECD.Any(v => v != -128) && recdDate > realEarData.ModificationDateRECD)
            {
                realEarData.DataOriginRECD = (RealEarDataOrigin)OriginRECD;
                realEarData.MeasuredRECD = BusinessLogicDataAudiogram.ByteArrayToSpectrum(MeasuredRECD);
                realEarData.ModificationDateRECD = recdDate;
                realEarData.RECDMeasurementSetup = (RECDMeasurementSetup)RECDMeasurementSetup;
            }
            // Here FreeFieldAngle travels with the REUG branch, while RECDMeasurementSetup travels
            // with the RECD branch.
            if (MeasuredREUG.Any(v => v != -128) && reugDate > realEarData.ModificationDateREUG)
            {
                realEarData.DataOriginREUG = (RealEarDataOrigin)OriginREUG;
                realEarData.MeasuredREUG = BusinessLogicDataAudiogram.ByteArrayToSpectrum(MeasuredREUG);
                realEarData.ModificationDateREUG = reugDate;
                realEarData.FreeFieldAngle = (FreeFieldAngle)FreeFieldAngle;
            }

            // The correction is copied whenever it has data, with no date comparison.
            if (AutoFitCorrection.Any(v => v != -128))
            {
                realEarData.Correction = BusinessLogicDataAudiogram.ByteArrayToSpectrum(AutoFitCorrection);
                realEarData.REAGModificationDate = new DateTime(REAGModificationDate, DateTimeKind.Utc).ToLocalTime();
            }


            return realEarData;
        }
    }
}
