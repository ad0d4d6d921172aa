/*
 * Combines vent and instrument signals by dB power addition forward and by power subtraction in
 * reverse. It names the results VentChannelResponse and AidedOutput2EarDrum. When the vent signal
 * or its Values is null, the other signal is copied and only renamed.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal class VentHiPowerAdder : IVentHiCombinator
    {
        public AcousticalSignal CalculateForward(AcousticalSignal ventSignal, AcousticalSignal hiSignal)
        {
            AcousticalSignal result;
            if (ventSignal?.Values != null)
            {
                // hiSignal is the first operand, so the result takes its unit, environment and
                // frequencies.
                result = hiSignal.AddPower(ventSignal);
                result.Name = Phoenix.BusinessLogic.AcousticalSignalName.VentChannelResponse;
            }
            else
            {
                result = hiSignal.Copy();
                result.Name = Phoenix.BusinessLogic.AcousticalSignalName.VentChannelResponse;
            }
            return result;
        }

        public AcousticalSignal CalculateReverse(AcousticalSignal ventSignal, AcousticalSignal outputSignal)
        {
            AcousticalSignal result;
            if (ventSignal?.Values != null)
            {
                // SubtractPower raises each output level to max(output, vent) + 0.1 dB before
                // subtracting.
                result = outputSignal.SubtractPower(ventSignal);
                result.Name = Phoenix.BusinessLogic.AcousticalSignalName.AidedOutput2EarDrum;
            }
            else
            {
                result = outputSignal.Copy();
                result.Name = Phoenix.BusinessLogic.AcousticalSignalName.AidedOutput2EarDrum;
            }
            return result;
        }
    }
}
