/*
 * Builds one XML text record per analyzer setting that describes a feedback path analysis run, and
 * hands it to an ILogger sensor. Log walks the settings and calls LogSide once per port. LogSide
 * takes that port's measurements from the aggregator, then appends elements in a fixed sequence:
 * device and configuration data, counts and per-measurement vectors over all measurements, then
 * the subset chosen by HelperMethods.GetValidMeasurements and the median-based results derived
 * from it. Every element goes through SerializeObject, which wraps an XmlSerializer fragment in
 * hand-written tags, so the shared StringBuilder is the only state the helpers pass between them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    internal class FPALogging
    {
        /// <summary>
        /// Sensor name used for every full record; HelperMethods sends its fallback notice under
        /// the same literal.
        /// </summary>
        private const string FpaLoggerSensorName = "FPALogging";

        /// <summary>
        /// Returns at once when there is no logger, so nothing is filtered, computed or serialized
        /// in that case.
        /// </summary>
        internal static void Log(ILogger? logger,
                                 string sessionId,
                                 AnalyzerSettings[] settings,
                                 FeedbackPathAnalyzerAggregator aggregator,
                                 IFpaConfiguration configuration)
        {
            if (logger == null)
            {
                return;
            }

            // Read once before the loop, so every port's Duration element carries the same value
            // in seconds.
            double elapsedTime = aggregator.ElapsedTime.TotalSeconds;
            foreach (AnalyzerSettings analyzerSetting in settings)
            {
                LogSide(logger, sessionId, analyzerSetting, configuration, aggregator, elapsedTime);
            }
        }

        /// <summary>
        /// Builds the whole FPALogging2 element for one port and sends it as a single sensor entry.
        /// The text opens with BeginTag at level 0 and closes with the matching EndTag, and every
        /// child goes in at level 1 between them, so the result stays one well-formed root element.
        /// </summary>
        private static void LogSide(ILogger? logger,
                                    string sessionId,
                                    AnalyzerSettings setting,
                                    IFpaConfiguration configuration,
                                    FeedbackPathAnalyzerAggregator aggregator,
                                    double elapsedTime)
        {
            IFpaMeasurement[] allMeasurements;
            // Filters under a lock on the aggregator's list, so the rest of the method works on a
            // fixed array even if other code that locks the same list adds measurements meanwhile.
            lock (aggregator.Measurements)
            {
                // Keeps Error measurements too, unlike HelperMethods.GetAllMeasurements, so the
                // counts, SnoopCount and the per-measurement vectors cover every entry for the
                // port.
                allMeasurements = aggregator.Measurements.Where(m => m.Port == setting.Port).ToArray();
            }

            IReadOnlyDictionary<string, object> instrument = setting.DeviceData.HipcConfiguration;
            System.Text.StringBuilder txtLog = new System.Text.StringBuilder();
            BeginTag(txtLog, "FPALogging2");
            // Uses local time. The invariant culture keeps the separators fixed, giving for
            // example 2000-01-02 03:04:05,678.
            SerializeObject(txtLog, "Time", 1, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff", System.Globalization.CultureInfo.InvariantCulture));
            SerializeObject(txtLog, "SessionId", 1, sessionId);
            SerializeObject(txtLog, "Port", 1, setting.Port);
            IReadOnlyDictionary<string,object> hiidProperties = setting.DeviceData.HiidSelection.Properties;
            // Needs an exact key match. A missing key yields a default pair whose Value is null,
            // and then the Side element is left out entirely instead of written empty.
            var side = hiidProperties.FirstOrDefault(p => p.Key.Equals("HIID.ApplicationStagingInfo.FittedSide"))
                                     .Value;
            if (side != null)
                SerializeObject(txtLog, "Side", 1, side.ToString());

            // Each entry becomes one "key: value" string, and the string array serializes as an
            // ArrayOfString element.
            SerializeObject(txtLog, "HipcConfiguration", 1, setting.DeviceData.HipcConfiguration.Select(kvp => $"{kvp.Key}: {kvp.Value}").ToArray());

            LogInstrumentReleasePackageVersion(txtLog, setting);
            SerializeObject(txtLog, "AFBOn", 1, HelperMethods.GetProdregsAFBOn(setting));
            SerializeObject(txtLog, "MeasuringTime", 1, configuration.GetMeasuringTime(instrument));
            SerializeObject(txtLog, "StepSizeChangeTime", 1, configuration.GetStepSizeChangeTime(instrument));
            SerializeObject(txtLog, "StepSize", 1, configuration.GetStepSize(instrument));
            SerializeObject(txtLog, "GainMap", 1, HelperMethods.GetProdregsGainMap(setting));
            SerializeObject(txtLog, "VentCompensation", 1, HelperMethods.GetNonLinearVentCompensation(setting));

            // Indexing a lookup with a quality that never occurs returns an empty sequence, so
            // absent qualities count as 0 instead of throwing.
            ILookup<MeasurementQuality, IFpaMeasurement> measurementsByQuality =
                allMeasurements.ToLookup(m => m.MeasurementQuality);
            int measurementsGoodCount = measurementsByQuality[MeasurementQuality.Good].Count();
            int measurementsPoorCount = measurementsByQuality[MeasurementQuality.Poor].Count();
            int measurementsErrorCount = measurementsByQuality[MeasurementQuality.Error].Count();
            string log = string.Format(CultureInfo.InvariantCulture, "Calculations based on {0} Good and {1} Poor measurements. Number of erroneous measurements: {2}",
                measurementsGoodCount, measurementsPoorCount, measurementsErrorCount);
            SerializeObject(txtLog, "AllMeasurementsInfo", 1, log);

            // Counts every measurement for the port, Error ones included.
            int snoopCount = allMeasurements.Length;
            SerializeObject(txtLog, "SnoopCount", 1, snoopCount);

            // Each of these writes one row or flag per measurement, in the order of
            // allMeasurements, so row i in every element refers to the same measurement.
            LogMeasurementQuality(txtLog, allMeasurements);
            LogFirCoef(txtLog, allMeasurements);
            LogFftFirCoef_dB(txtLog, allMeasurements);
            LogBackgroundNoiseLevel(txtLog, allMeasurements);

            // Picks the subset the final results are based on. The Good and Poor counts below are
            // recomputed from it, and Error is not counted again.
            IFpaMeasurement[] validMeasurements = HelperMethods.GetValidMeasurements(setting.Port, instrument, allMeasurements, configuration, logger);

            ILookup<MeasurementQuality, IFpaMeasurement> validMeasurementsByQuality =
                validMeasurements.ToLookup(m => m.MeasurementQuality);

            measurementsGoodCount = validMeasurementsByQuality[MeasurementQuality.Good].Count();
            measurementsPoorCount = validMeasurementsByQuality[MeasurementQuality.Poor].Count();

            string logFinal = string.Format(CultureInfo.InvariantCulture,
               "Final calculations based on {0} Good and {1} Poor measurements.",
               measurementsGoodCount, measurementsPoorCount);
            SerializeObject(txtLog, "ValidMeasurementsInfo", 1, logFinal);

            // Gives 1 at each position of allMeasurements that is also in the valid subset. This
            // lines up with the rows written above.
            int[] validMeasurementsVector = HelperMethods.ValidMeasurementVector(allMeasurements, validMeasurements);
            SerializeObject(txtLog, "ValidMeasurement", 1, validMeasurementsVector);

            // All three recompute the median coefficients from the valid subset. With an empty
            // subset they write empty tags.
            LogFirCoefProcessed(txtLog, validMeasurements);
            LogFftAbsFirCoefProcessed(txtLog, validMeasurements);
            LogFftFirCoefProcessed_db(txtLog, validMeasurements);
            LogOverallMeasurementQuality(txtLog, setting.Port, aggregator);

            SerializeObject(txtLog, "Duration", 1, elapsedTime);
            SerializeObject(txtLog, "FFTFrequencies", 1, configuration.GetFftFrequencies(instrument));

            EndTag(txtLog, "FPALogging2");

            // Passes XElement.Parse as the parser for the text, which relies on the single-root
            // layout built above.
            logger?.Sensor(txtLog.ToString(), FpaLoggerSensorName, null, input => XElement.Parse(input));
        }

        private static void LogInstrumentReleasePackageVersion(StringBuilder logTxt, AnalyzerSettings setting)
        {
            Version? releasePackageVersion = (Version)setting.DeviceData.HipcConfiguration
                                                     .SingleOrDefault(
                                                         p => p.Key.Equals("ReleasePackageVersion", StringComparison.OrdinalIgnoreCase))
                                                     .Value;
            var releasePackageVersionString =
                string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", releasePackageVersion?.Major, releasePackageVersion?.Minor, releasePackageVersion?.Build);
            SerializeObject(logTxt, "IntrumentReleasePackageVersion", 1, releasePackageVersionString);
        }

        /// <summary>
        /// Builds one row per measurement with the raw front and rear coefficients. With no
        /// measurements both stay null and are written as empty tags.
        /// </summary>
        private static void LogFirCoef(StringBuilder logTxt, IFpaMeasurement[] measurements)
        {
            double[][]? firCoef1 = null;
            double[][]? firCoef2 = null;
            int measurementsCount = measurements.Length;
            if (measurementsCount > 0)
            {
                firCoef1 = new double[measurementsCount][];
                firCoef2 = new double[measurementsCount][];
                for (int i = 0; i < measurementsCount; i++)
                {
                    firCoef1[i] = measurements[i].FirCoefficients.FirCoefficientsFront;
                    firCoef2[i] = measurements[i].FirCoefficients.FirCoefficientsRear;
                }
            }

            SerializeObject(logTxt, "FirCoef1", 1, firCoef1);
            SerializeObject(logTxt, "FirCoef2", 1, firCoef2);
        }

        /// <summary>
        /// Same layout as LogFirCoef, but each row is the 256-bin dB magnitude response of that
        /// measurement's coefficients.
        /// </summary>
        private static void LogFftFirCoef_dB(StringBuilder logTxt,
                                             IFpaMeasurement[] measurements)
        {
            double[][]? fftFirCoef1_dB = null;
            double[][]? fftFirCoef2_dB = null;
            int measurementsCount = measurements.Length;
            if (measurementsCount > 0)
            {
                fftFirCoef1_dB = new double[measurementsCount][];
                fftFirCoef2_dB = new double[measurementsCount][];
                for (int i = 0; i < measurementsCount; i++)
                {
                    fftFirCoef1_dB[i] = HelperMethods.CalculateFrequencyResponseDb(measurements[i].FirCoefficients.FirCoefficientsFront);
                    fftFirCoef2_dB[i] = HelperMethods.CalculateFrequencyResponseDb(measurements[i].FirCoefficients.FirCoefficientsRear);
                }
            }

            SerializeObject(logTxt, "fftFirCoef1_dB", 1, fftFirCoef1_dB);
            SerializeObject(logTxt, "fftFirCoef2_dB", 1, fftFirCoef2_dB);
        }

        /// <summary>
        /// One row per measurement with its background noise levels, null and empty-tagged when
        /// there are none.
        /// </summary>
        private static void LogBackgroundNoiseLevel(StringBuilder logTxt, IFpaMeasurement[] measurements)
        {
            double[][]? backgroundNoiseLevels = null;
            int measurementsCount = measurements.Length;
            if (measurementsCount > 0)
            {
                backgroundNoiseLevels = new double[measurementsCount][];
                for (int i = 0; i < measurementsCount; i++)
                {
                    backgroundNoiseLevels[i] = measurements[i].BackgroundNoiseLevels;
                }
            }

            SerializeObject(logTxt, "FirCoefNogleLvl", 1, backgroundNoiseLevels);
        }

        /// <summary>
        /// For an empty list the median helper returns null arrays, so both elements are written
        /// empty.
        /// </summary>
        private static void LogFirCoefProcessed(StringBuilder logTxt, IFpaMeasurement[] measurements)
        {
            var firCoeff = HelperMethods.GetMedianFeedbackCoefficients(measurements);
            SerializeObject(logTxt, "firCoef1Processed", 1, firCoeff.FirCoefficientsFront);
            SerializeObject(logTxt, "firCoef2Processed", 1, firCoeff.FirCoefficientsRear);
        }

        private static void LogFftAbsFirCoefProcessed(StringBuilder logTxt, IFpaMeasurement[] measurements)
        {
            double[]? fftAbs1 = null;
            double[]? fftAbs2 = null;
            if (measurements.Length > 0)
            {
                var firCoeff = HelperMethods.GetMedianFeedbackCoefficients(measurements);
                fftAbs1 = HelperMethods.CalculateFrequencyResponseLinear(firCoeff.FirCoefficientsFront);
                fftAbs2 = HelperMethods.CalculateFrequencyResponseLinear(firCoeff.FirCoefficientsRear);
            }

            SerializeObject(logTxt, "fftAbsFirCoef1Processed", 1, fftAbs1);
            SerializeObject(logTxt, "fftAbsFirCoef2Processed", 1, fftAbs2);
        }

        private static void LogFftFirCoefProcessed_db(StringBuilder logTxt, IFpaMeasurement[] measurements)
        {
            double[]? fftFirCoef1_db = null;
            double[]? fftFirCoef2_db = null;
            if (measurements.Length > 0)
            {
                var firCoeff = HelperMethods.GetMedianFeedbackCoefficients(measurements);
                fftFirCoef1_db = HelperMethods.CalculateFrequencyResponseDb(firCoeff.FirCoefficientsFront);
                fftFirCoef2_db = HelperMethods.CalculateFrequencyResponseDb(firCoeff.FirCoefficientsRear);
            }

            SerializeObject(logTxt, "fftFirCoef1Processed_db", 1, fftFirCoef1_db);
            SerializeObject(logTxt, "fftFirCoef2Processed_db", 1, fftFirCoef2_db);
        }

        /// <summary>
        /// Writes the aggregator's overall quality for this port, or an empty Quality element when
        /// the port has no entry.
        /// </summary>
        private static void LogOverallMeasurementQuality(StringBuilder logTxt, string port, FeedbackPathAnalyzerAggregator aggregator)
        {
            if (aggregator.OverallMeasurementQuality.TryGetValue(port, out var portMeasurementQuality))
            {
                SerializeObject(logTxt, "Quality", 1, portMeasurementQuality.ToString());
            }
            else
            {
                // The explicit type argument is needed for a null literal, and the null makes
                // SerializeObject write only the tag pair.
                SerializeObject<string?>(logTxt, "Quality", 1, null);
            }
        }

        /// <summary>
        /// Writes one 0/1 vector per enum value, named for example MeasurementQuality.Good. For
        /// qualities Good, Poor, Good, the Good vector is [1,0,1].
        /// </summary>
        private static void LogMeasurementQuality(StringBuilder logTxt, IFpaMeasurement[] measurements)
        {
            foreach (MeasurementQuality qualityLevel in Enum.GetValues(typeof(MeasurementQuality)).Cast<MeasurementQuality>())
            {
                int[] valid = HelperMethods.MeasurementQualityVector(measurements, qualityLevel);
                SerializeObject(logTxt, "MeasurementQuality." + qualityLevel, 1, valid);
            }
        }

        /// <summary>
        /// Each tag starts on a new line, indented by level spaces. Level 0 is used for the root.
        /// </summary>
        private static void BeginTag(StringBuilder txt, string name, int level = 0)
        {
            txt.Append(Environment.NewLine);
            txt.Append(' ', level);
            txt.Append('<');
            txt.Append(name);
            txt.Append('>');
        }

        private static void EndTag(StringBuilder txt, string name, int level = 0)
        {
            txt.Append(Environment.NewLine);
            txt.Append(' ', level);
            txt.Append("</");
            txt.Append(name);
            txt.Append('>');
        }

        /// <summary>
        /// Writes name as an element around the XmlSerializer output for toSerialize. A null value
        /// gives an empty tag pair. XmlSerializer wraps the value in its own element, so a string
        /// Port comes out as the Port element holding a string element.
        /// </summary>
        private static void SerializeObject<T>(StringBuilder txt, string name, int level, T toSerialize)
        {
            BeginTag(txt, name, level);
            if (toSerialize != null)
            {
                // Uses the runtime type, not T, so values passed as object still get a serializer
                // for their real type.
                var serializer = new XmlSerializer(toSerialize.GetType());
                using (var sww = new Utf8StringWriter())
                {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // An empty prefix mapped to the empty namespace keeps the serializer from
                    // adding xmlns:xsi and xmlns:xsd attributes to the fragment.
                    ns.Add(String.Empty, String.Empty);

                    serializer.Serialize(sww, toSerialize, ns);
                    string serializedObject = sww.ToString();

                    //Remove xml version tag if any exists
                    int xmlStart = serializedObject.IndexOf("<?xml version", StringComparison.OrdinalIgnoreCase);
                    // The declaration would make the combined text invalid inside the enclosing
                    // elements, so it is cut off.
                    if (xmlStart != -1)
                    {
                        int headerEndIndex = serializedObject.IndexOf('\n');
                        if (headerEndIndex == -1)
                        {
                            serializedObject = serializedObject.Insert(
                                serializedObject.IndexOf(">", StringComparison.OrdinalIgnoreCase) + 1, "\n");
                            headerEndIndex = serializedObject.IndexOf('\n') - 1;

                        }
                        // Removes everything before the first line feed and keeps the line feed
                        // itself, so the fragment starts on its own line.
                        serializedObject = serializedObject.Remove(0, headerEndIndex);
                    }

                    // Every line break in the fragment gets level + 1 spaces, so at level 1 the
                    // nested lines are indented two spaces, one deeper than the enclosing tag.
                    if (level > 0)
                    {
                        var prefix = new string(' ', level + 1);
                        var objSerNoVersHeader = serializedObject.Replace("\n", "\n" + prefix);
                        txt.Append(objSerNoVersHeader);
                    }
                    else
                    {
                        txt.Append(serializedObject);
                    }
                }
            }
            EndTag(txt, name, level);
        }

        private enum SideInformation
        {
            Left = 1,
            Right = 2
        }

        /// <summary>
        /// Reports UTF-8, so the declaration the serializer writes names UTF-8 rather than the
        /// StringWriter default UTF-16. The invariant culture keeps number formatting fixed.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter() : base(CultureInfo.InvariantCulture)
            {
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
