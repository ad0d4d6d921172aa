/*
 * Reports what a device is streaming: a StreamingState value, an AppId, flags for whether a remote
 * mic is allowed or requested, and the last-used Tva Bluetooth address and source handle.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.LegacyRemoteControlManager;

public enum StreamingState
{
    Idle,
    ObleSearching,
    ObleStreaming,
    AbleStreaming,
    AshaStreaming,
    EbleStreaming
}

[DataContract]
public class StreamingStateInfo
{
    [DataMember]
    public StreamingState StreamingState { get; set; }

    [DataMember]
    public int AppId { get; set; }

    [DataMember]
    public bool RemoteMicAllowed { get; set; }

    [DataMember]
    public bool RemoteMicRequested { get; set; }

    [DataMember]
    public byte[] LastUsedTvaBluetoothAddress { get; set; }

    /// <summary>
    /// Held as a byte, so 0 to 255, while SelectStreamingDeviceAsync takes the handle as an int.
    /// </summary>
    [DataMember]
    public byte LastUsedTvaSourceHandle { get; set; }
}
