/*
 * Holds the in-situ audiogram and its use flag for the business-logic record, written and read
 * only in block index 2. The writer emits the flag followed by every value and tag byte. The
 * reader rebuilds the audiogram and discards it when all its values show no measurement.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public partial class BusinessLogicDataInSituAudiometry
    {
        [DataMember]
        public BusinessLogicDataAudiogram Audiogram { get; set; }

        [DataMember]
        public bool UseInSitu { get; set; }

        /// <summary>
        /// Called only when the section exists, so Audiogram is expected to be set, with value and
        /// tag arrays of the lengths the reader allocates.
        /// </summary>
        public void Write(BinaryWriter writer, int blockIndex, byte blockVersion)
        {
            if (blockIndex == 2) // Version 3
            {
                writer.Write(UseInSitu);
                Audiogram.AudiogramValues.ForEach(b => writer.Write(b));
                Audiogram.AudiogramTags.ForEach(b => writer.Write(b));
            }
        }
    }

    public partial class BusinessLogicDataInSituAudiometry
    {
        public static void Read(BinaryReader reader, int blockIndex, byte blockVersion, BusinessLogicData data)
        {
            if (blockIndex == 2) // Version 3
            {
                // When the section was omitted, the next byte begins the following block's header.
                // A written section always starts with its flag byte, 0 or 1, which can never
                // equal the signature byte.
                var nextByte = reader.PeekChar();
                if (nextByte == BusinessLogicDataConverter.BlSignature1)
                {
                    return;
                }

                data.InSituData = new BusinessLogicDataInSituAudiometry
                {
                    UseInSitu = reader.ReadBoolean(),
                    Audiogram = new BusinessLogicDataAudiogram()
                };

                // Initializing from null sizes the value and tag arrays, so the number of bytes
                // read matches what the writer produced.
                data.InSituData.Audiogram.InitializeFrom(null);
                BusinessLogicDataConverter.ReadCurveValues(data.InSituData.Audiogram.AudiogramValues, reader);
                BusinessLogicDataConverter.ReadCurveValues(data.InSituData.Audiogram.AudiogramTags, reader);

                // Found patients with no IHA but Use Insitu and correcting without verification settings. 
                // This is a stale state from an old version.
                if (IsInSituEmptyAudiogram(data.InSituData.Audiogram))
                {
                    // For example, a stored audiogram whose values are all sbyte.MinValue counts
                    // as empty and leaves InSituData null.
                    data.InSituData = null;
                }
            }
        }
        
        public int HighestBlockNumber
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Treats sbyte.MinValue as the marker for an unmeasured point; one real value makes the
        /// audiogram non-empty.
        /// </summary>
        private static bool IsInSituEmptyAudiogram(BusinessLogicDataAudiogram audiogram)
        {
            return audiogram.AudiogramValues.All(audiogramValue => audiogramValue == sbyte.MinValue);
        }
    }
}
