using System;
using System.Collections;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// The real-ear constants <see cref="QueryRealEarConstants"/> is composed with: each a row of frequencies (Hz) and a
    /// row of values (dB), published average adult figures, the age-looked-up ones in one bracket open to every age.
    /// </summary>
    [Export(new[] { typeof(IEnumerable<ConstantDefinition>) }, IsSingleton = true)]
    internal sealed class RealEarConstants : IEnumerable<ConstantDefinition>
    {
        /// <summary>
        /// The free-field (0° incidence) to eardrum transfer function of the average adult ear, ANSI S3.5-1997 (Speech
        /// Intelligibility Index) Table 3, at the one-third-octave frequencies.
        /// </summary>
        private static readonly double[][] OpenEarGain0Deg =
        {
            new double[] { 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 },
            new double[] { 0.0, 0.5, 1.0, 1.4, 1.5, 1.8, 2.4, 3.1, 2.6, 3.0, 6.1, 12.0, 16.8, 15.0, 14.3, 10.7, 6.4, 1.8 },
        };

        /// <summary>
        /// The average adult RECD on the HA-1 coupler (the foam plug setup): the insert earphone's reference equivalent
        /// threshold SPLs of ISO 389-2 (ANSI S3.6) in the occluded-ear simulator (IEC 60318-4, the average adult ear) less
        /// those in the HA-1 coupler.
        /// </summary>
        private static readonly double[][] AdultRecd =
        {
            new double[] { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 },
            new double[] { 1.5, 3.0, 3.5, 4.0, 5.5, 9.5, 9.0, 10.5, 15.0, 18.5, 19.0 },
        };

        /// <summary>
        /// The HA-1 to HA-2 coupler difference (added to an HA-1 RECD it gives the HA-2 RECD): the insert earphone's reference
        /// equivalent threshold SPLs of ISO 389-2 (ANSI S3.6) in the HA-1 coupler less those in the HA-2 coupler.
        /// </summary>
        private static readonly double[][] HA1ToHA2 =
        {
            new double[] { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 },
            new double[] { 0.5, 0.5, 0.5, 0.0, 0.0, -2.0, -0.5, -1.0, -5.5, -4.5, -3.5 },
        };

        private readonly ConstantDefinition[] definitions =
        {
            new ConstantValueDefinition<double[][]> { Name = "ASTHI.HA1_to_HA21", Value = new Lazy<double[][]>(() => HA1ToHA2) },
            Adult("ASTHI.RECD", () => AdultRecd),
            Adult("ASTHI.RECD_NAL1", () => AdultRecd),
            // The 45° figures are the 0° ones: a 45° measurement is taken as made at 0°.
            Adult("ASTHI.OEG0Deg", () => OpenEarGain0Deg),
            Adult("ASTHI.OEG45Deg", () => OpenEarGain0Deg),
            Adult("ASTHI.NAL1_OEG0Deg", () => OpenEarGain0Deg),
            Adult("ASTHI.NAL1_OEG45Deg", () => OpenEarGain0Deg),
            // Shifted as a measured REUG is shifted, so an average ear's measurement differs from them by nothing.
            Adult("ASTHI.OEGShifted0Deg", () => RealEarCalculatorBase.CalculateREUGShifted(OpenEarGain0Deg.ToSpectrum()).ToJaggedArray()),
            Adult("ASTHI.OEGShifted45Deg", () => RealEarCalculatorBase.CalculateREUGShifted(OpenEarGain0Deg.ToSpectrum()).ToJaggedArray()),
        };

        private static AgeConstantDefinition<double[][]> Adult(string name, Func<double[][]> value) =>
            new AgeConstantDefinition<double[][]> { Name = name, FromMonth = 0, ToMonth = Int32.MaxValue, Value = new Lazy<double[][]>(value) };

        public IEnumerator<ConstantDefinition> GetEnumerator() => ((IEnumerable<ConstantDefinition>)this.definitions).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
