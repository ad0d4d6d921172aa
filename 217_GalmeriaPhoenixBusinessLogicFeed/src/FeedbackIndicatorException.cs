using System;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
/// <summary>
/// Exception for feedback indicator management. Its constructors match those of Exception, so a
/// cause passed as inner stays available through InnerException for callers and logs.
/// </summary>
public class FeedbackIndicatorException : Exception
{
    /// <summary>
    /// The default constructor has no parameters.
    /// Accessing its message will output the following:
    /// {namespace}.{exception class}: Exception of type '{namespace}.{exception class}' was thrown.     
    /// </summary>
    public FeedbackIndicatorException() { }

    /// <summary>
    /// A constructor that takes a string
    /// Accessing its message will output the string.
    /// </summary>
    public FeedbackIndicatorException(string message)
        : base(message) { }

    /// <summary>
    /// A constructor that takes a string and an Exception
    /// Accessing its message will output the string.
    /// </summary>
    public FeedbackIndicatorException(string message, Exception inner)
        : base(message, inner) { }
}
