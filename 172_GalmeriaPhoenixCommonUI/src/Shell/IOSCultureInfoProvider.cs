using System.Globalization;

namespace Galmeria.Phoenix.CommonUI.Shell;

/// <summary>
/// Provides CultureInfo of the OS.
/// </summary>
public interface IOSCultureInfoProvider
{
    /// <summary>
    /// Gets the CultureInfo of the OS.
    /// </summary>
    CultureInfo CultureInfo { get; }
    /// <summary>
    /// Gets the ShortDatePattern of the OS.
    /// </summary>
    string ShortDatePattern { get; }
    /// <summary>
    /// Gets the ShortTimePattern of the OS.
    /// </summary>
    string ShortTimePattern { get; }
}
