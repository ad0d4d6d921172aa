namespace Syrora.MpHal.ChipService.RemoteAssistance;

/// <summary>
/// The cloud connection factory is responsible for creation of the cloud connection.
/// </summary>
/// <seealso cref="ICloudConnectionFactory" />
internal class CloudConnectionFactory : ICloudConnectionFactory
{
    /// <inheritdoc />
    public ICloudConnection Create(IRemoteAssistanceTransport transport)
    {
        // Each call builds a new connection over the given transport.
        return new CloudConnection(transport);
    }
}
