/*
 * Turns data into a string and back; deserialized types must be classes.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization
{
    public interface IHalDataSerializer
    {
        string Serialize<TData>(TData data);
        TData Deserialize<TData>(string encodedMessage) where TData : class;
    }
}
