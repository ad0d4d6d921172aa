/*
 * Gives tinnitus gain offsets for instruments with 16 fitting center frequencies, chosen by
 * TinnitusInstrumentConstants; each call returns a fresh fifteen-value array that callers may
 * modify.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    internal class FittingBandDependentConstants16 : IFittingBandDependentConstants
    {
        [SuppressMessage("ReSharper", "TooWideLocalVariableScope")]
        public double[] GetDeltaGTinnitus()
        {
            return new[] { 0.0, 5, 5, 5, 5, 5, 8, 20, 20, 20, 20, 20, 20, 20, 20 };
        }
    }
}
