namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    using Data;
    using Exceptions;
    using System.Collections.Generic;
    using Syrora.MpHal.LoggingInterface;

    /// <summary>
    /// Adds the wire-level details that the command engine needs: codec, routing, concatenation and
    /// status handling.
    /// </summary>
    public interface IInternalHICommand : IHICommand
    {
        /// <summary>
        /// The name of the codec.
        /// </summary>
        string Codec { get; }

        /// <summary>
        /// DABL path for this command. Interpreted by Fablib.
        /// </summary>
        int ServiceId { get; }

        /// <summary>
        /// Command code for this command. Interpreted by Fablib.
        /// </summary>
        byte OperationCode { get; }

        /// <summary>
        /// Whether or not this command can be concatenated with other 
        /// commands.
        /// </summary>
        bool Concatenable { get; }

        /// <summary>
        /// Whether or not this command can have multiple commands combined into 
        /// a single result.
        /// </summary>
        bool Combinable { get; }

        /// <summary>
        /// The maximum number of calls to EncodeCommand repeated as a result
        /// of concatenation.
        /// </summary>
        int MaxConcatenations { get; }

        /// <summary>
        /// Ask the command to encode its command data.
        /// </summary>
        /// <returns>The encoded request as a byte array.</returns>
        byte[] EncodeRequest();

        /// <summary>
        /// Ask the command to encode its command data.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        /// <param name="operationName">The operationName.</param>
        /// <returns>The encoded request as a byte array.</returns>
        byte[] EncodeRequest(ILogger logger, string operationName);

        /// <summary>
        /// Ask the command to decode its response data.
        /// </summary>
        /// <param name="response">The unencoded command data.</param>
        void DecodeResponse(IEnumerable<byte> response);

        /// <summary>
        /// Ask the command to decode its response data.
        /// </summary>
        /// <param name="response">The unencoded command data.</param>
        /// <param name="logger">The logger instance</param>
        /// <param name="operationName">The operationName.</param>
        void DecodeResponse(IEnumerable<byte> response, ILogger logger, string operationName);

        /// <summary>
        /// The corresponding command to verify that the command was successfully executed.
        /// </summary>
        IHICheckStatusCommand CheckCommand { get; }

        /// <summary>
        /// Gets the result length to decode, if unknown then  = -1.
        /// </summary>
        int ResultLength { get; }

        /// <summary>
        /// Gets the flag describes if command has to be executed inside a transaction.
        /// </summary>
        bool RequireTransaction { get; }

        /// <summary>
        /// Status definitions used to build the overall status when CombinedStatus is true.
        /// </summary>
        IEnumerable<CommandStatusCode> StatusCodes { get; }

        /// <summary>
        /// The flag describes the handling of status results in case of combining commands.
        /// If <c>False</c>, then each command doesn't check the status independently and the result is the status of the last
        /// command in a combined packet.
        /// If <c>True</c>, then each command checks the status independently and the result uses <c>StatusDefs</c> to return
        /// the correct complete status.
        /// </summary>
        bool CombinedStatus { get; }
    }
}
