using System;
using System.Collections.Generic;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ProdRegsTransformationEngine
{
    /// <summary>
    /// Interface for a Hearing Instrument Data (HID) Transformation engine.
    /// </summary>
    public interface IProdRegsTransformationEngine
	{
        /// <summary>
        /// Transforms the data into a HEH component.
        /// </summary>
        /// <param name="hiidData">The hiid data.</param>
        /// <returns>A structural description of the transforms.</returns>
        EffectSelectionContainer TransformToEffects(HiidData hiidData);

        /// <summary>
        /// Transforms the data into a HEH component.
        /// </summary>
        /// <param name="data">The hearing instrument Data.</param>
        /// <returns>A structural description of the transforms.</returns>
        EffectSelectionContainer TransformToEffects(DeviceData data);

        /// <summary>
        /// Serializes the device data into an array that can be stored in the Fitting system.
        /// </summary>
        /// <param name="data">The hearing instrument Data.</param>
        /// <param name="hiidVersion">The minimum format version of the HIID object this information is supposed to work with.</param>
        /// <param name="esPlatformTargetUid">The UID of the FW platform target active in the hearing instrument.</param>
        /// <returns>Serialized Hiid Data.</returns>
        FittingSystemData TransformToFittingSystemData(DeviceData data, Version hiidVersion, int esPlatformTargetUid);

        /// <summary>
        /// Updates the HIID properties.
        /// </summary>
        /// <param name="hipcConfiguration">The HIPC configuration.</param>
        /// <param name="fittingSystemData">The serialized fitting system data.</param>
        /// <param name="hiidVersion">
        /// The format version of the HiidProperties. The class version is used.
        /// </param>
        /// <param name="detectedHiidData">HearingInstrumentData retrieved from the instrument, containing HiidProperties and basic Hiid</param>
        /// <param name="esPlatformTargetUid">The UID of the FW platform target active in the hearing instrument.</param>
        /// <returns>Hearing Instrument Data.</returns>
        DeviceData TransformToDeviceData(IReadOnlyDictionary<string, object> hipcConfiguration, FittingSystemData fittingSystemData, Version hiidVersion, HiidData detectedHiidData, int esPlatformTargetUid);
	}
}
