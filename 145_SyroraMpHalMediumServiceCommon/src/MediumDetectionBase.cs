/*
 * Keeps a process-wide registry of extended medium controllers grouped by their
 * "ProgrammingMediumType" property, used to subscribe them to and unsubscribe them from USB detect
 * events. Controllers without that property are ignored by both calls. The dictionary is
 * concurrent, and each list is locked while it is changed because it is shared across threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common
{
    class MediumDetectionBase
    {
        /// <summary>
        /// Static, so every caller shares one registry; keys are medium type values and each value
        /// is a plain list guarded by its own lock.
        /// </summary>
        protected static readonly ConcurrentDictionary<string, ICollection<IExtendedMediumController>> mediumControllers = new ConcurrentDictionary<string, ICollection<IExtendedMediumController>>();

        internal static void SubscribeUsbDetectEvent(IExtendedMediumController mediumController)
        {
            string mediumType = GetMediumType(mediumController);

            if (mediumType == null)
            {
                return;
            }

            // The list for a type is created on the first subscribe; the Contains check means
            // subscribing the same controller twice stores it once.
            var controllers = mediumControllers.GetOrAdd(mediumType, (s) => { return new List<IExtendedMediumController>(); });

            lock (controllers)
            {
                if (!controllers.Contains(mediumController))
                {
                    controllers.Add(mediumController);
                }
            }
        }

        internal static void UnsubscribeUsbDetectEvent(IExtendedMediumController mediumController)
        {
            string mediumType = GetMediumType(mediumController);

            if (mediumType == null)
            {
                return;
            }

            // Unsubscribing from a type with no list does nothing; a list that becomes empty stays
            // in the dictionary.
            if (!mediumControllers.TryGetValue(mediumType, out var controllers))
            {
                return;
            }

            lock (controllers)
            {
                controllers.Remove(mediumController);
            }
        }

        internal static string GetMediumType(IExtendedMediumController mediumController)
        {
            // The type key is the property's value as returned by ValueTyped<string>; no such
            // property gives null, which both callers treat as "do nothing".
            if (mediumController.MediumProperties.TryGetValue("ProgrammingMediumType", out var mediumType))
            {
                return mediumType.ValueTyped<string>();
            }

            return null;
        }
    }
}
