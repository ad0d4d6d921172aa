/*
 * Exception for detection failures, optionally tagged with an error identifier;
 * DetectionFlowResult carries it for the Error outcome.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public class DetectionErrorException : Exception
{
    public DetectionErrorException()
    { }

    public DetectionErrorException(string message) : base(message)
    { }

    public DetectionErrorException(string message, Exception innerException) : base(message, innerException)
    { }

    /// <summary>
    /// Only this constructor sets ErrorId; the others leave it null.
    /// </summary>
    public DetectionErrorException(string message, string errorId) : base(message)
    {
        this.ErrorId = errorId;
    }

    public string ErrorId { get; }
}
