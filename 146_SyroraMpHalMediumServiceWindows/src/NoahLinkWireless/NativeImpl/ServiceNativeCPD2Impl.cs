/*
 * Second-generation counterpart of the service wrapper, applying the same UUID and characteristic
 * mapping to the Nibelung2 GATT service type.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung2.GATT.Domain;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class ServiceNativeCPD2Impl : IServiceWrapper
    {
        private readonly IService service;

        public ServiceNativeCPD2Impl(IService service)
        {
            this.service = service ?? throw new ArgumentNullException(nameof(service));
        }

        public string Uuid => service.Uuid.GetAsFullString();

        [SuppressMessage("Style", "IDE0001:Simplify Names", Justification = "To clarify the explicit implementation")]
#pragma warning disable IDE0001 // Simplify Names
        public IEnumerable<ICharacteristicWrapper> Characteristics => service.Characteristics?.Select(x => new CharacteristicNativeCPD2Impl(x, service.Uuid.GetAsFullString())).ToList();
#pragma warning restore IDE0001 // Simplify Names
    }
}
