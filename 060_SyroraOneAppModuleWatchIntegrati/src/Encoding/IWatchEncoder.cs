/*
 * Declares two overloads that serialize either a watch state or a watch language response into a
 * string.
 */
using Syrora.OneApp.Module.WatchIntegration.Core.Language;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Encoding;

public interface IWatchEncoder
{
	public string SerializeWithDateFormatter(WatchState state);
	public string SerializeWithDateFormatter(WatchLanguageResponse response);
}
