/*
 * Carries a service and its accompanying error for the peripheral's DiscoveredCharacteristic
 * event, since characteristics are discovered per service.
 */
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class ServiceEventArgs
    {
        public ServiceEventArgs(ICBService service, IPeripheralError error)
        {
            Service = service;
            Error = error;
        }
        
        public ICBService Service { get; }
        
        public IPeripheralError Error { get; }
    }
}
