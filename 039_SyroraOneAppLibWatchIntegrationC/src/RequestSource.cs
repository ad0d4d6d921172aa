/*
 * Where a request came from: a wearable or the Android notification bar.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts;

public enum RequestSource
{
	Wearable,
	AndroidNotificationBar
}
