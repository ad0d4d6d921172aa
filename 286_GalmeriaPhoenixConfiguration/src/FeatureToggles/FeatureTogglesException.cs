/*
 * Exception type for feature toggle failures; its constructors only forward an optional message
 * and inner exception to Exception.
 */
using System;

namespace Galmeria.Phoenix.Configuration.FeatureToggles;

public class FeatureTogglesException : Exception
{
    public FeatureTogglesException()
    {
    }

    public FeatureTogglesException(string message): base(message)
    {
    }

    public FeatureTogglesException(string message, Exception inner): base(message, inner)
    {
    }
}
