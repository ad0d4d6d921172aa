/*
 * Exception for a lookup of an explicit transformer by name that finds nothing; the name goes into
 * both the message and the TransformerName property.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.CustomExceptions;

public class ExplicitTransformerNotFoundException : Exception
{
    public string TransformerName { get; }
    
    public ExplicitTransformerNotFoundException(string transformerName) 
        : base($"Cannot find explicit transformer with name {transformerName}")
    {
        TransformerName = transformerName;
    }

    public ExplicitTransformerNotFoundException() { }
    
    public ExplicitTransformerNotFoundException(string message, Exception innerException) : base(message, innerException) { }
}
