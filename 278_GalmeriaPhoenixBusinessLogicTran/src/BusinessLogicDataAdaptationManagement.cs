using System;
using System.IO;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    /// <summary>
    /// Data class with the adaptation management data block
    /// </summary>
    [DataContract]
    [Serializable]
    public class BusinessLogicDataAdaptationManagement
    {
        [DataMember(Order = 10)]
        public sbyte StartStep { get; set; }

        [DataMember(Order = 20)]
        public sbyte EndStep { get; set; }

        [DataMember(Order = 30)]
        public short TimePerStep { get; set; }

        /// <summary>
        /// Writes 4 bytes into block index 3: two signed bytes, then a little-endian short.
        /// </summary>
        public void Write(BinaryWriter writer, int blockIndex, byte blockVersion)
        {
            if (blockIndex == 3)
            {
                writer.Write(StartStep);
                writer.Write(EndStep);
                writer.Write(TimePerStep);
            }
        }

        public static void Read(BinaryReader reader, int blockIndex, byte blockVersion, BusinessLogicData data)
        {
            if (blockIndex == 3)
            {
                // A 'B' as the next character means no adaptation data follows, and the property
                // stays null. PeekChar decodes with the reader's encoding and can throw on invalid
                // bytes.
                if (reader.PeekChar() == 'B')
                {
                    //there is no more reading to do...
                    return;
                }

                data.AdaptationManagement = new BusinessLogicDataAdaptationManagement
                {
                    StartStep = reader.ReadSByte(),
                    EndStep = reader.ReadSByte(),
                    TimePerStep = reader.ReadInt16()
                };
            }
        }

        /// <summary>
        /// Gets the highest block number for which this structure contributes data. This means when any other data member requires blocks, this number must be reflected in the total number of blocks.
        /// </summary>
        public int HighestBlockNumber => 4;
    }
}
