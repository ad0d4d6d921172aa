/*
 * Gives tinnitus gain offsets for instruments with 24 fitting center frequencies, chosen by
 * TinnitusInstrumentConstants; each call builds a new array, so changing a returned array never
 * affects later calls.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    internal class FittingBandDependentConstants24 : IFittingBandDependentConstants
    {
        [SuppressMessage("ReSharper", "TooWideLocalVariableScope")]
        public double[] GetDeltaGTinnitus()
        {
            return new[] { 0.0, 5, 5, 5, 5, 5, 8, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 };
        }
    }
}
