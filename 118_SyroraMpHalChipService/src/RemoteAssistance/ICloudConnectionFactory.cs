/*
 * Creates a cloud connection over a given remote assistance transport.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    public interface ICloudConnectionFactory
    {
        ICloudConnection Create(IRemoteAssistanceTransport transport);
    }
}
