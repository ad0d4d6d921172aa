/*
 * Declares asynchronous dispatch of an intent given as an integer type and a string payload.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public interface IWatchIntentDispatcher
{
    Task DispatchIntent(int intentType, string intentPayload);
}
