using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Any application exceptions have been factored into a standalone exception
/// type. 
/// </summary>
public class GridExtensionMarkupException : Exception
{
    /// <summary>
    /// Constructs a markup exception.
    /// </summary>
    public GridExtensionMarkupException()
    {
    }

    /// <summary>
    /// Constructs a markup exception.
    /// </summary>
    /// <param name="message">A relevant reason explaining the thrown exception.</param>
    public GridExtensionMarkupException( string message ) : base( message )
    {
    }

    /// <summary>
    /// Constructs a markup exception.
    /// </summary>
    /// <param name="message">A message explaining the exception.</param>
    /// <param name="innerException">An inner exception, which may have been thrown.</param>
    public GridExtensionMarkupException( string message, Exception innerException ) : base( message, innerException )
    {
    }
}
