/*
 * Plain data holder for a block of bytes with an id, offset and length.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    public class FileData
    {
        public int Id { get; set; }

        public int Offset { get; set; }

        public int Length { get; set; }

        public byte[] Data { get; set; }
    }
}
