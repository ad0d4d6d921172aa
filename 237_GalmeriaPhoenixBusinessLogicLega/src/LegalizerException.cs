/*
 * A custom exception type whose constructors pass any message and inner exception straight to
 * Exception.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer;

public class LegalizerException : Exception
{
    public LegalizerException()
    {
    }

    public LegalizerException(string message) : base(message)
    {
    }

    /// <summary>
    /// The wrapped exception becomes InnerException, which keeps the underlying cause available.
    /// </summary>
    public LegalizerException(string message, Exception exception) : base(message, exception)
    {
    }
}
