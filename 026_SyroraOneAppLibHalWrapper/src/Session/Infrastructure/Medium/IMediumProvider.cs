/*
 * Detects a medium by name and returns a MediumEvent. The detection can be cancelled.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Medium;

public interface IMediumProvider
{
    Task<MediumEvent> DetectMediumAsync(string mediumName, CancellationToken cancellationToken);
}
