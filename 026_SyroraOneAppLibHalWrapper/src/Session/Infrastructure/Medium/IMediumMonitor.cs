/*
 * Memberless contract: an observable source of MediumEvent values.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Medium;

public interface IMediumMonitor : IObservable<MediumEvent>
{
}
