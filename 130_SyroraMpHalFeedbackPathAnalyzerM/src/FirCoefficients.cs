/*
 * Holds the front and rear FIR coefficient arrays and decides whether they show an invalid
 * measurement. The decision depends on which microphone marker the instrument dictionary contains.
 */
namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Internal class to hold both types of FIR coefficients.
    /// </summary>
    internal class FirCoefficients : IFirCoefficients
    {
        public FirCoefficients(double[] front, double[] rear)
        {
            this.FirCoefficientsFront = front;
            this.FirCoefficientsRear = rear;
        }

        /// <summary>
        /// Leaves both arrays null, so they must be set before MeasurementIsInvalid reaches a
        /// microphone check; LINQ throws on a null source.
        /// </summary>
        public FirCoefficients()
        {
        }

        public double[] FirCoefficientsFront { get; set; }

        public double[] FirCoefficientsRear { get; set; }

        /// <summary>
        /// The first entry whose KeyValuePair string form contains a microphone marker decides the
        /// result. With no matching entry, or an empty dictionary, the result is true, meaning
        /// invalid.
        /// </summary>
        public bool MeasurementIsInvalid(IReadOnlyDictionary<string, object> instrument)
        {
            foreach (var kpv in instrument)
            {
                // Dual microphone instrument.
                if (kpv.ToString().Contains("HIPC.Microphone.Dual"))
                {
                    // Dual microphone is invalid if either array is all zero (|m| below
                    // double.Epsilon) or any value exceeds 1 in magnitude. An empty array counts
                    // as all zero, because All is true on empty input. Example: front {0.2, -0.5}
                    // with rear {0, 0} is invalid because rear is all zero.
                    return this.FirCoefficientsFront.All(m => Math.Abs(m) < double.Epsilon) ||
                           this.FirCoefficientsRear.All(m => Math.Abs(m) < double.Epsilon) ||
                           this.FirCoefficientsFront.Any(m => Math.Abs(m) > 1) ||
                           this.FirCoefficientsRear.Any(m => Math.Abs(m) > 1);
                }

                // Single microphone instrument.
                if (kpv.ToString().Contains("HIPC.Microphone.Single"))
                {
                    // Single microphone needs a nonzero front with no magnitude above 1, and a
                    // rear that is entirely zero. Example: front {0.3} with rear {0.001} is
                    // invalid.
                    return this.FirCoefficientsFront.All(m => Math.Abs(m) < double.Epsilon) ||
                           this.FirCoefficientsFront.Any(m => Math.Abs(m) > 1) ||
                           this.FirCoefficientsRear.Any(m => Math.Abs(m) > double.Epsilon);
                }
            }

            return true;
        }
    }
}
