/*
 * Maps volume control arguments to reserve gain limits in a string-keyed dictionary of doubles. It
 * takes per-call VolumeControlLimitsArguments and a VolumeControlGlobal, the same type that
 * PrescriptionExternalInfo carries and that the cache comparer checks field by field. The keys are
 * set by the implementation, so callers should not assume a fixed key set.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore.Utilities;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngineInterface;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.AcousticTransformationEngine.AdjustVolume;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;
// using RationaleAudiogramUtility = Galmeria.Phoenix.BusinessLogic.RationaleEngine.AudiogramUtility;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IVolumeControlLimitCalculator
    {
        IDictionary<string, double> GetReserveGainLimits(
            VolumeControlLimitsArguments volumeControlLimitsArguments,
            VolumeControlGlobal volumeControlGlobalArguments);
    }
}
