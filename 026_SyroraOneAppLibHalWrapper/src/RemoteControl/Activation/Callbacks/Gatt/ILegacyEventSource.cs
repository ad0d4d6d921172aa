/*
 * Adds SubscribeToEvents to the inherited IHalEventAggregator observables.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Gatt;

internal interface ILegacyEventSource : IHalEventAggregator
{
    void SubscribeToEvents();
}
