/*
 * Event data raised through IBLEConnection.IoCapabilityInd, with authentication requirements, IO
 * capability and whether OOB data is present.
 */
using System;

namespace Galmeria.Cosmos
{
    public class IoCapabilityIndEventArgs : EventArgs
    {
        public AuthRequirements authenticationRequirements;
        public IoCapability ioCapability;
        public bool oobDataPresent;
    }
}
