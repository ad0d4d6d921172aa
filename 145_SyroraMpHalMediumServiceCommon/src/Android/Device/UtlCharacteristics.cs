/*
 * Picks one service from the discovered services by a fixed UUID and resolves a fixed set of
 * characteristics from it: a control characteristic, a GATT-info characteristic, four server
 * inputs and four server outputs, each list kept in the order written. Each lookup throws
 * InvalidOperationException when its characteristic is absent, and also when the service itself is
 * absent. Construction therefore either finds all ten or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
    public class UtlCharacteristics : IUtlCharacteristics
    {
        /// <summary>
        /// Public mutable lists; the IEnumerable properties below return these same list objects.
        /// </summary>
        public List<IGattCharacteristic> ServerOutputs = new List<IGattCharacteristic>();
        public List<IGattCharacteristic> ServerInputs = new List<IGattCharacteristic>();
        public UtlCharacteristics(IList<IGattService> servicesFound)
        {
            // SingleOrDefault yields null when no service matches and throws when more than one
            // does.
            var utlService = servicesFound.SingleOrDefault(
                service => string.Equals(service.Uuid, "BA50125D-0806-42AB-8BF1-22E0B954A8FA",
                    StringComparison.OrdinalIgnoreCase));
            this.ExtractUtlCharacteristics(utlService);
        }

        public IEnumerable<IGattCharacteristic> ServerInputsCharacteristic => this.ServerInputs;
        public IEnumerable<IGattCharacteristic> ServerOutputsCharacteristic => this.ServerOutputs;
        public IGattCharacteristic UtlControlCharacteristic { get; private set; }
        public IGattCharacteristic GattInfo { get; private set; }
        private void ExtractUtlCharacteristics(IGattService service)
        {
            this.UtlControlCharacteristic = FindCharacteristic(service, "43C8465E-BA80-451D-8098-57716B4FDBE5");
            this.GattInfo = FindCharacteristic(service, "E6C02A45-A0E5-41F2-9CD1-C1FAB9EC0C3E");

            this.ServerInputs.AddRange(new[]
            {
                FindCharacteristic(service, "855C8579-17B7-40A8-BE4F-AD574357F797"),
                FindCharacteristic(service, "6D6A8B8F-544E-4EF1-BE91-C60DB8E70884"),
                FindCharacteristic(service, "F6C47754-8BD2-4CC2-BF0B-FDEE78FA812E"),
                FindCharacteristic(service, "46C9AFB1-8FA2-4594-AB2E-F5576F6BC484"),
            });
            this.ServerOutputs.AddRange(new[]
            {
                FindCharacteristic(service, "5EB7FF93-EBEB-479C-85AB-526F25482545"),
                FindCharacteristic(service, "ED5F901B-FB08-452C-8D01-46B6C9C1BCC5"),
                FindCharacteristic(service, "80911332-EAD5-4DA0-9BFA-4D6286032E25"),
                FindCharacteristic(service, "689E73AF-BCAC-4280-920D-4710CE2FBB68"),
            });
        }

        /// <summary>
        /// Matches a characteristic by either the short or the full UUID, ignoring case. Every call
        /// in this class omits the short one, which stays null, so the error message falls back to
        /// the full UUID. When more than one characteristic matches, SingleOrDefault throws instead
        /// of returning.
        /// </summary>
        private static IGattCharacteristic FindCharacteristic(IGattService gattService, string characteristicUuidFull,
            string characteristicUuid = null)
        {
            var characteristic = gattService?.Characteristics?.SingleOrDefault(c =>
                string.Equals(c.Uuid, characteristicUuid, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(c.Uuid, characteristicUuidFull, StringComparison.OrdinalIgnoreCase));
            if (characteristic == null)
            {
                throw new InvalidOperationException(
                    FormattableString.Invariant($"Could not find characteristic {characteristicUuid ?? characteristicUuidFull}"));
            }

            return characteristic;
        }
    }
}
