namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System;
using System.Runtime.Serialization;

/// <summary>
/// Communication package between HCP Publisher & end user client.
/// </summary>
[DataContract]
public sealed class HalControlPackage
{
    /// <summary>
    /// Gets or sets timestamp for the last received data on the channels. For a client,
    /// i.e. the hal in the Agent (on the HCP side), this represents the last time the client has
    /// received data from the agent. For a Server, i.e. the hal in the HCP Publisher, this represents
    /// the time since the last message from the client targeting the server.
    /// </summary>
    [DataMember]
    public DateTime Timestamp { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the remote transport session is identified by the <see cref="TransportSessionId"/>.
    /// </summary>
    [DataMember]
    public Guid TransportSessionId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the operation succeeded.
    /// </summary>
    [DataMember]
    public bool Success { get; set; }
}
