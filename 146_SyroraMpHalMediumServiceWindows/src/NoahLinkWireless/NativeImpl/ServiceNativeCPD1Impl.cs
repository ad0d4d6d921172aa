/*
 * Wraps a first-generation library GATT service as IServiceWrapper, exposing its UUID as a full
 * string and its characteristics as wrappers.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung.CPD.GATT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public class ServiceNativeCPD1Impl : IServiceWrapper
    {
        private readonly IService service;

        public ServiceNativeCPD1Impl(IService service)
        {
            this.service = service ?? throw new ArgumentNullException(nameof(service));
        }

        public string Uuid => service.Uuid.GetAsFullString();

        /// <summary>
        /// Builds a new list of wrappers on each read and gives each one the service UUID; returns
        /// null when the library reports no characteristic collection.
        /// </summary>
        public IEnumerable<ICharacteristicWrapper> Characteristics => service.Characteristics?.Select(x => new CharacteristicNativeCPD1Impl(x, service.Uuid.GetAsFullString())).ToList();
    }
}
