namespace Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.WebViewAvailability
{
  /// <summary>
  /// These are two separate queries. Gate WebView use on IsAvailable rather than inferring
  /// availability from the version text.
  /// </summary>
  public interface IWebViewAvailabilityChecker
  {
    /// <summary>
    /// Determines whether WebView is available and accessible in the current environment.
    /// </summary>
    /// <returns>True if WebView is ready to use, false otherwise.</returns>
    bool IsAvailable();

    /// <summary>
    /// Gets the version of the available WebView runtime.
    /// </summary>
    /// <returns>Runtime version string, or empty string if unavailable.</returns>
    string GetVersion();
  }
}
