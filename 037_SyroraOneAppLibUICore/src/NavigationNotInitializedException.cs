/*
 * Sealed InvalidOperationException subtype that passes its caller-supplied message straight to the
 * base constructor.
 */
using System;

namespace Syrora.OneApp.Lib.UI.Core
{
    public sealed class NavigationNotInitializedException(string message) : InvalidOperationException(message)
    {
    }
}
