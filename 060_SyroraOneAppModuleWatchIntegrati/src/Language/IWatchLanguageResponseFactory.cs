/*
 * Declares a factory that supplies the watch language resources as one response.
 */
namespace Syrora.OneApp.Module.WatchIntegration.Core.Language;

public interface IWatchLanguageResponseFactory
{
	WatchLanguageResponse GetLanguageResources();
}
