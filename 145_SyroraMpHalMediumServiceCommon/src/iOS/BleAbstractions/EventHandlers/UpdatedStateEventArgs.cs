/*
 * Carries a central manager state for a state-change event; the state is set once in the
 * constructor and only readable afterwards.
 */
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
using System;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class UpdatedStateEventArgs : EventArgs
    {
        public CentralManagerState State { get; }

        public UpdatedStateEventArgs(CentralManagerState state)
        {
            this.State = state;
        }
    }
}
