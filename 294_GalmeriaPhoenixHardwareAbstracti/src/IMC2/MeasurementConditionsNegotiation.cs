using System;
using System.Linq;
using Himsa.IMC2.DataDefinitions;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    /// <summary>
    /// Adapts measurement conditions according to a device profile.
    ///
    /// The IMC device, after a CODE 1 command has been sent, will overwrite some measurement
    /// conditions with data from the device profile xml. The following fields will be replaced:
    /// - Percentiles:
    ///   If the device profile's measurement condition Type="2" (Threshold) is present, its PERCENTILES element will
    ///   be used to overwrite the measurement's percentiles.
    ///   If the device profile's condition Type="2" is not present, the percentiles of measurement conditions will
    ///   be set to null.
    /// - Signal level & type:
    ///   if MeasurementConditions.MeasurementIdentification = 7 (threshold) these are overwritten by the device
    ///   profile's Type="2" (threshold) signal level & type.
    /// - VocalEffort:
    ///   If the original measurement conditions request a vocal measurement (VocalOn), that request
    ///   will be ignored on devices that don't support it.
    /// </summary>
    public static class MeasurementConditionsNegotiation
    {
        /// <summary>
        /// Returns originalConditions with fields replaced from deviceConditions; on null device
        /// percentiles the result has null percentiles even if the caller set some.
        /// </summary>
        public static MeasurementConditions Negotiate(MeasurementConditions originalConditions, MeasurementConditions deviceConditions)
        {
            // MeasurementConditions is assigned, not constructed, so if it is a class this edits
            // originalConditions itself and the later reads of originalConditions see the new
            // values.
            var negotiatedConditions = originalConditions;

            if (deviceConditions.Percentiles == null)
            {
                negotiatedConditions.Percentiles = null;
            }
            else if (originalConditions.Percentiles == null || !originalConditions.Percentiles.SequenceEqual(deviceConditions.Percentiles))
            {
                negotiatedConditions.Percentiles = deviceConditions.Percentiles;
            }

            // Only for the threshold measurement type (7) does the device profile's signal level and type
            // override the requested ones; other types keep what the caller asked.
            if (originalConditions.MeasurementIdentification == (TMeasurementIdentification)7)
            {
                negotiatedConditions.SignalLevel = deviceConditions.SignalLevel;
                negotiatedConditions.SignalType = deviceConditions.SignalType;
            }

            // Only an On request is changed, to whatever the device reports; an Off request is
            // never turned on by the device.
            if (originalConditions.VocalEffort == TVocalEffort.VocalOn)
            {
                if (originalConditions.VocalEffort != deviceConditions.VocalEffort)
                {
                    negotiatedConditions.VocalEffort = deviceConditions.VocalEffort;
                }
            }

            return negotiatedConditions;
        }
    }
}
