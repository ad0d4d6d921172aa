/*
 * Writes a business blob through a bit writer and reads one back given its byte length.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IBusinessBlobSerializer
    {
        void Serialize(IBitWriter writer, byte[] businessBlob);
        byte[] Deserialize(IBitReader reader, int byteLength);
    }
}
