/*
 * An immutable record of one feedback path measurement on a port: its coefficients, quality,
 * elapsed time and noise levels. Each instance gets a fresh Guid so
 * HelperMethods.ValidMeasurementVector can match it by Id.
 */
using System;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    internal class FpaMeasurement : IFpaMeasurement
    {
        public string Port { get; }

        public IFirCoefficients FirCoefficients { get; }

        public MeasurementQuality MeasurementQuality { get; }

        public TimeSpan ElapsedTime { get; }

        public double[] BackgroundNoiseLevels { get; }

        public Guid Id { get; }

        public FpaMeasurement(string port,
                              IFirCoefficients firCoefficients,
                              MeasurementQuality measurementQuality,
                              TimeSpan elapsedTime,
                              double[] backgroundNoiseLevels)
        {
            Port = port;
            FirCoefficients = firCoefficients;
            MeasurementQuality = measurementQuality;
            ElapsedTime = elapsedTime;
            BackgroundNoiseLevels = backgroundNoiseLevels;
            // Two measurements with identical data still get different Ids.
            Id = Guid.NewGuid();
        }
    }
}
