/*
 * Carries the single-sided-deafness flag as an optional section of the business-logic record. Both
 * the writer and the reader act only at block index 4 and ignore every other index. The section is
 * one presence byte, followed by the flag byte only when the section exists.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public partial class BusinessLogicDataHasSSD
    {
        [DataMember(Order = 10)]
        public bool HasSSD { get; set; }
    }

    public static class BusinessLogicDataHasSSDExtensions
    {
        public static void Write(this BusinessLogicDataHasSSD hasSSDData, BinaryWriter writer, int blockIndex, byte blockVersion)
        {
            // A null instance is allowed here, because this is an extension method, and it is
            // written as a single false byte.
            if (blockIndex == 4) // Version 5
            {
                var hasSSDDataNotNull = hasSSDData != null;
                writer.Write(hasSSDDataNotNull);
                if (hasSSDDataNotNull)
                {
                    writer.Write(hasSSDData.HasSSD);
                }
            }
        }
    }

    public partial class BusinessLogicDataHasSSD
    {
        public static void Read(BinaryReader reader, int blockIndex, byte blockVersion, BusinessLogicData data)
        {
            // When the presence byte is false, only that byte is consumed and HasSSDData keeps its
            // previous value.
            if (blockIndex == 4 && reader.ReadBoolean()) // Version 5
            {
                data.HasSSDData = new BusinessLogicDataHasSSD { HasSSD = reader.ReadBoolean() };
            }
        }

        /// <summary>
        /// The value equals block index 4 plus one.
        /// </summary>
        public int HighestBlockNumber
        {
            get
            {
                return 5;
            }
        }
    }

}
