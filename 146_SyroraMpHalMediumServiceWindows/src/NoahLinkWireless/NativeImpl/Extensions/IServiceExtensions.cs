/*
 * Extension helpers for GATT attribute handle ranges of second-generation library services.
 * Contains checks whether a characteristic's handle lies strictly inside a service's range.
 * GroupServiceRanges merges services whose ranges directly follow one another into contiguous
 * start/end pairs.
 */
using Nibelung2.Core.Domain;
using Nibelung2.GATT.Domain;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl.Extensions
{
    public static class IServiceExtensions
    {
        public static bool Contains(this IService service, ICharacteristic characteristic)
        {
            // Any handle at or below the start handle throws instead of returning false. After
            // this guard, the result depends only on the handle being below ServiceEndHandle, so a
            // handle equal to the end handle gives false.
            if (characteristic.Handle <= service.StartHandle)
            {
                throw new ArgumentOutOfRangeException(nameof(characteristic), "Charactersitic handle must be greater than service starthandle");
            }
            return (service.StartHandle < characteristic.Handle) && (characteristic.Handle < service.ServiceEndHandle);
        }

        /// <summary>
        /// Grouping service as service with subsequent start_handle and end_handle.
        /// </summary>
        /// <param name="allServices"></param>
        /// <returns></returns>
        public static List<(AttributeHandle StartHandle, AttributeHandle EndHandle)> GroupServiceRanges(this ServiceCollection allServices)
        {
            var serviceHandleRanges = new List<(AttributeHandle StartHandle, AttributeHandle EndHandle)>();

            // Index of the last group in serviceHandleRanges, -1 while the list is empty, so it
            // always equals Count - 1. An empty collection yields an empty list.
            var groupCount = -1;
            foreach (var service in allServices)
            {
                if (groupCount == -1)
                {
                    serviceHandleRanges.Add((service.StartHandle, service.ServiceEndHandle));
                    groupCount++;
                }
                else
                {
                    (AttributeHandle StartHandle, AttributeHandle EndHandle) prev = serviceHandleRanges[groupCount];
                    // Only the most recent group is compared, so merging depends on the order in
                    // which the services are enumerated. Example, taking AddOneHandle as the next
                    // handle: services (1,5), (6,10) and (12,15) give (1,10) then (12,15).
                    if (prev.EndHandle.AddOneHandle() == service.StartHandle)  //If ending of previous group is equal to current service's starthandle
                    {
                        serviceHandleRanges[groupCount] = (serviceHandleRanges[groupCount].StartHandle, service.ServiceEndHandle); //Update end handle in group
                    }
                    else
                    {
                        serviceHandleRanges.Add((service.StartHandle, service.ServiceEndHandle));
                        groupCount++;
                    }
                }
            }
            return serviceHandleRanges;
        }
    }
}
