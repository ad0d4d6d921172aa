/*
 * Carries the flag that excludes the bone-conduction audiogram, as a section of the block at index
 * 5, the first block written with the reversed header. The writer emits a presence byte and, when
 * the section exists, the flag itself. The reader always produces a section when it reads this
 * block, defaulting to false.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public partial class BusinessLogicDataIsBCAudiogramExcluded
    {
        [DataMember(Order = 10)]
        public bool IsBCAudiogramExcluded { get; set; }
    }

    public static class BusinessLogicDataIsBCAudiogramExcludedExtensions
    {
        public static void Write(this BusinessLogicDataIsBCAudiogramExcluded data, BinaryWriter writer, int blockIndex, byte blockVersion)
        {
            // Every other block index is ignored without writing anything, so the caller can
            // invoke this for all blocks.
            if (blockIndex != 5)
            {
                // version 6 
                return;
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // Null becomes a single false byte; otherwise two bytes are written, for example 01 01
            // for an excluded audiogram.
            var isForced = data != null;
            writer.Write(isForced);
            if (isForced)
            {
                writer.Write(data.IsBCAudiogramExcluded);
            }
        }
    }

    public partial class BusinessLogicDataIsBCAudiogramExcluded
    {
        public static void Read(BinaryReader reader, int blockIndex, byte blockVersion, BusinessLogicData data)
        {
            if (blockIndex != 5)
            {
                // Version 6
                return;
            }

            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Example: the bytes 00 give false after consuming one byte, and 01 01 give true after
            // consuming two.
            bool isBCAudiogramExcluded = reader.ReadBoolean() ? reader.ReadBoolean() : false;
            data.IsBCAudiogramExcluded = new BusinessLogicDataIsBCAudiogramExcluded { IsBCAudiogramExcluded = isBCAudiogramExcluded };
        }

        /// <summary>
        /// The value is block index 5 plus one.
        /// </summary>
        public int HighestBlockNumber
        {
            get
            {
                // Version 6
                return 6;
            }
        }
    }
}
