using System;
using Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// New and updated package containing info about a function 
    /// to execute in the service instance.
    /// New and updated error id version, added support for more function arguments 
    /// unavailable in previous versions.
    /// </summary>
    public class HalFunctionPackageDTOv2
    {
        /// <summary>
        /// Information about the transport sessionid
        /// </summary>
        public Guid TransportSessionId { get; set; }

        /// <summary>
        /// Will indicate when a policy has modified the
        /// transport sessionId of the request. Should normally
        /// not happend.
        /// </summary>
        public bool MismatchingTransportSessionId { get; set; } = false;
        /// <summary>
        /// Name of the function to execute on the service
        /// </summary>
        public string? Name { get; set; }
        /// <summary>
        /// PortName: is currently not supported as most of the time will choose a random port.
        /// This is because requests can cause race conditions and end up towards a different port.
        /// If the port is specified, it will be ignored in favor of the randomly selected port,
        /// unless the remote function selected the DUT_port
        /// </summary>
        public string? Port { get; set; } = null;
        /// <summary>
        /// Used to indicate if the remote call
        /// has canceled while running
        /// </summary>
        public bool OperationCanceledRemotely { get; set; } = false;
        /// <summary>
        /// Indicates if some exception happend during the operation.
        /// This will be serialized accordingly and will be
        /// set towards the REST client.
        /// </summary>
        public string? ExceptionType { get; set; }
        /// <summary>
        /// Used to flag that a communication exception has happended.
        /// </summary>
        public bool CommunicationException { get; set; }
        /// <summary>
        /// Exception error id is used to map the corresponding exception
        /// back to its exception type in the client.
        /// </summary>
        public ErrorIdDTOv2? ErrorId { get; set; }
        /// <summary>
        /// The exceptionmessage is used for displaying a useful error message.
        /// </summary>
        public string? ExceptionMessage { get; set; }
        /// <summary>
        /// Arguments used to execute the selected function
        /// </summary>
        public FunctionArgumentDTOv1[]? Arguments { get; set; }
        /// <summary>
        /// Unused property. Supposed to be used to indicate the TraceId 
        /// for a given trace from a remote call.
        /// This can be used to indicate to the client, where the trace has
        /// is stored if the call ended up with an exception.
        /// </summary>
        public int RemoteTraceId { get; set; }
        /// <summary>
        /// Indicates if the current call is triggered by an auto connect
        /// event or via the API directly.
        /// Will indicate it is "API" when an API request triggered the execution.
        /// Will indicate it is "AUTO_CONNECT" when an autoConnect request triggers a request towards hal.
        /// </summary>
        public string? Trigger { get; set; }
    }
}
