/*
 * Holds the client's four version numbers from the constructor and the server's four read by
 * Decode, and derives compatibility and supported features from them. Both majors must match for
 * compatibility.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Contain version information.
/// </summary>
public class UtlVersion
{
    public int TransportMajor { get; }
    public int TransportMinor { get; }
    public int AdaptationMajor { get; }
    public int AdaptationMinor { get; }
    public int ServerTransportMajor { get; private set; }
    public int ServerTransportMinor { get; private set; }
    public int ServerAdaptationMajor { get; private set; }
    public int ServerAdaptationMinor { get; private set; }

    public bool IsCompatible => TransportMajor == ServerTransportMajor && AdaptationMajor == ServerAdaptationMajor;

    public SupportedFeatures Features
    {
        get
        {
            // A zero server major, as holds before Decode runs, gives None.
            if (ServerTransportMajor == 0 || ServerAdaptationMajor == 0)
            {
                return SupportedFeatures.None;
            }

            if (IsCompatible)
            {
                // Events need a transport minor of at least 1 on both sides. For example, client
                // 1.1 with server 1.0 gives only Default.
                if (ServerTransportMinor >= 1 && TransportMinor >= 1)
                {
                    return SupportedFeatures.Default | SupportedFeatures.Events;
                }

                return SupportedFeatures.Default;
            }

            return SupportedFeatures.Incompatible;
        }
    }

    /// <summary>
    /// Expects at least four bytes in this order: transport major, transport minor, adaptation
    /// major, adaptation minor.
    /// </summary>
    public UtlVersion(byte[] bytes)
    {
        TransportMajor = bytes[0];
        TransportMinor = bytes[1];
        AdaptationMajor = bytes[2];
        AdaptationMinor = bytes[3];
    }

    /// <summary>
    /// Reads four bytes from the buffer's current position in the same order as the constructor.
    /// </summary>
    public void Decode(ByteBuffer byteBuffer)
    {
        ServerTransportMajor = byteBuffer.GetByte();
        ServerTransportMinor = byteBuffer.GetByte();
        ServerAdaptationMajor = byteBuffer.GetByte();
        ServerAdaptationMinor = byteBuffer.GetByte();
    }

    public override string ToString()
    {
        return $"Server: {ServerTransportMajor}.{ServerTransportMinor}.{ServerAdaptationMajor}.{ServerAdaptationMinor}, Client: {TransportMajor}.{TransportMinor}.{AdaptationMajor}.{AdaptationMinor}";
    }
}
