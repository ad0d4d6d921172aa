/*
 * Declares adjusting instrument gain toward a target: each input pairs an Ltass spectrum and a
 * target spectrum with a side. The output reports the trimmer result, per-side flags, affected
 * sides and a per-side speechmapping delta gain.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public interface IInstrumentGainAdjuster
    {
        /// <summary>
        /// Inputs come as an array, each carrying its own side.
        /// </summary>
        IInstrumentGainAdjusterOutput SetGainToTarget(
            SessionData sessionData,
            IInstrumentGainAdjusterInput[] inputs);
    }

    public interface IInstrumentGainAdjusterInput
    {
        Spectrum Ltass { get; }

        Spectrum Target { get; }

        StrictSide Side { get; }
    }

    public interface IInstrumentGainAdjusterOutput
    {
        TrimmerActionResult TrimmerActionResult { get; }

        Sideable<bool> FeedbackLimitApplied { get; }

        Sideable<bool> PinchedTubeDetected { get; }

        Sideable<bool> HighFrequencyHighAdjustmentDetected { get; }

        StrictSide[] SidesAffected { get; }

        Sideable<Spectrum> SpeechmappingDeltaGain { get; }
    }
}
