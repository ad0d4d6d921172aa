using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.MobileDevice;

/// <summary>
/// The app states read from the app messages.
/// </summary>
internal static class AppStates
{
    /// <summary>The app is in the background while this message is shown.</summary>
    public const AppMessageId IsInBackground = AppMessageId.AppSentToBackground;
}
