/*
 * Exception with no extra data, offering only the three standard Exception constructors for a
 * transformation scope that is invalid.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.CustomExceptions;

public class InvalidTransformationScopeException : Exception
{
    public InvalidTransformationScopeException() { }
    public InvalidTransformationScopeException(string message) : base(message) { }
    public InvalidTransformationScopeException(string message, Exception innerException) : base(message, innerException) { }
}
