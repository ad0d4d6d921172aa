/*
 * Adds SubscribeToEvents to the IHalEventAggregator observables, as ILegacyEventSource does.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

internal interface IMfdEventSource : IHalEventAggregator
{
    void SubscribeToEvents();
}
