/*
 * Subscribes handlers to and unsubscribes them from smart speaker module change events, with one
 * overload pair for the single-side event and one for the binaural event. It also holds the
 * disconnected sides and a special-handling flag as settable state, and can disconnect the
 * instruments.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public interface ISmartSpeakerModuleEventHandler
    {
        StrictSide[] DisconnectedSides { get; set; }
        bool IsSpecialHandling { get; set; }

        void Subscribe(Action<SmartSpeakerModuleChangedEvent> subscription);
        void Subscribe(Action<SmartSpeakerModuleChangedBinauralEvent> subscription);

        void Unsubscribe(Action<SmartSpeakerModuleChangedEvent> subscription);
        void Unsubscribe(Action<SmartSpeakerModuleChangedBinauralEvent> subscription);

        void DisconnectInstruments();
    }
}
