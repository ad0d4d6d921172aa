/*
 * Exception raised for malformed expression text, with optional message and inner exception.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Exceptions;

public class ParserException : Exception
{
    public ParserException()
    {
    }

    public ParserException(string descriptionMessage)
        : base(descriptionMessage)
    {
    }

    public ParserException(string descriptionMessage, Exception exception)
        : base(descriptionMessage, exception)
    {
    }
}
