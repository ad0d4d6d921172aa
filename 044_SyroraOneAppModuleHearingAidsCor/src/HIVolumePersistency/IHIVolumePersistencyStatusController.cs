/*
 * Checks availability synchronously and reads or sets the enabled status asynchronously; the
 * setter takes a cancellation token.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.HIVolumePersistency;

public interface IHIVolumePersistencyStatusController
{
    bool IsAvailable();

    Task<bool> IsEnabled();

    Task<bool> SetEnabled(bool status, CancellationToken token);
}
