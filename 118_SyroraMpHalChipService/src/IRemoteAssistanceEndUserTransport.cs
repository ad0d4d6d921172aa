/*
 * Stores or removes settings per port, each returning a bool, handles received packages, and
 * exposes its session state, transport and selector.
 */
namespace Syrora.MpHal.ChipService;

internal interface IRemoteAssistanceEndUserTransport
{
    bool StoreSettingsForInstrument(string port, string payload);
    bool RemoveSettingsForInstrument(string port);
    Task ReceivePackageAsync(object sender, ReceivePackageAsyncEventArgs eventArgs);
    public ISessionState SessionState { get; }
    public IRemoteAssistanceTransport Transport { get; }
    public ChannelSelector ChannelSelector { get; }
}
