namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System;
using System.Runtime.Serialization;

/// <summary>
/// Communication package between Cloud Communication & end user client.
/// </summary>
[DataContract]
public sealed class HalFunctionPackage
{
    /// <summary>
    /// Gets or sets a value indicating the remote transport session is identified by the <see cref="TransportSessionId"/>.
    /// The Cloud Communication uses this information fix missing TransportSessionId.
    /// </summary>
    [DataMember]
    public Guid TransportSessionId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating trapped mismatching  <see cref="TransportSessionId"/>.
    /// i.e. the transport session has disappeared and has been re-established in the mean time. The client must re-initialize the connection.
    /// The Cloud Communication uses this information fix missing TransportSessionId.
    /// </summary>
    [DataMember]
    public bool MismatchingTransportSessionId { get; set; }

    /// <summary>
    /// Gets or sets the name of the method / function / property being invoked.
    /// </summary>
    [DataMember]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the name of the port to the worker.
    /// </summary>
    [DataMember]
    public string? Port { get; set; }

    /// <summary>
    /// Gets or sets whether the requested operation was cancelled remotely.
    /// </summary>
    [DataMember]
    public bool OperationCanceledRemotely { get; set; }

    /// <summary>
    /// Gets or sets exception type thrown on the remote site.
    /// </summary>
    [DataMember]
    public string? ExceptionType { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the exception thrown was a CommunicationException.
    /// </summary>
    [DataMember]
    public bool CommunicationException { get; set; }

    /// <summary>
    /// Gets or sets the remote SDK <see cref="ErrorId"/>, if any.
    /// </summary>
    [DataMember]
    public ErrorId ErrorId { get; set; }

    /// <summary>
    /// Gets or sets exception message thrown on the remote site.
    /// </summary>
    [DataMember]
    public string? ExceptionMessage { get; set; }

    /// <summary>
    /// Gets or sets arguments required for the target method invocation.
    /// </summary>
    [DataMember]
    public FunctionArgument[]? Arguments { get; set; }

    /// <summary>
    /// Gets or sets remote trace id.
    /// </summary>
    [DataMember]
    public int RemoteTraceId { get; set; }

    /// <summary>
    /// The Command that had the trigger attached
    /// </summary>
    [DataMember]
    public string? Trigger { get; set; }
}
