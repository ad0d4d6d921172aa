/*
 * Carries a characteristic and its accompanying error as an immutable payload for the peripheral's
 * characteristic-value and notification-state events.
 */
using System;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class CharacteristicEventArgs : EventArgs
    {
        public CharacteristicEventArgs(ICBCharacterteristic characterteristic, IPeripheralError error)
        {
            Characterteristic = characterteristic;
            Error = error;
        }
        
        public ICBCharacterteristic Characterteristic { get; }

        public IPeripheralError Error { get; }
    }
}
