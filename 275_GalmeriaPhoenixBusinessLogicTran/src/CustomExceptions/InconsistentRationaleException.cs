/*
 * Exception carrying a source and a target rationale as public read-only fields, so a handler can
 * see which two values disagreed.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.CustomExceptions;

public class InconsistentRationaleException : Exception
{
    public readonly string SourceRationale;
    public readonly string TargetRationale;
    
    /// <summary>
    /// This constructor passes no message to the base, so Message is the default Exception text.
    /// </summary>
    public InconsistentRationaleException(string sourceRationale, string targetRationale)
    {
        SourceRationale = sourceRationale;
        TargetRationale = targetRationale;
    }
    
    public InconsistentRationaleException() { }
    public InconsistentRationaleException(string message) : base(message) { }
    public InconsistentRationaleException(string message, Exception innerException) : base(message, innerException) { }
}
