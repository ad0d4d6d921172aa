/*
 * Exception raised when configuration for a component and document cannot be obtained; the main
 * constructor builds its message from both names and keeps them in public read-only fields for
 * handlers.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.CustomExceptions;

public class ConfigurationRetrievalException : Exception
{
    public readonly string ComponentName;
    public readonly string DocumentName;
    
    public ConfigurationRetrievalException(string componentName, string documentName, Exception? innerException = null) 
        : base($"Cannot retrieve configuration for componentName: {componentName} and documentName: {documentName}", innerException)
    {
        // Only this constructor fills these fields; the other constructors leave them null.
        ComponentName = componentName;
        DocumentName = documentName;
    }

    public ConfigurationRetrievalException() { }
    public ConfigurationRetrievalException(string message) : base(message) { }
    public ConfigurationRetrievalException(string message, Exception innerException) : base(message, innerException) { }
}
