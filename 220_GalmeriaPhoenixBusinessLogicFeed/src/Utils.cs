/*
 * Converts hardware-side values into this layer's measurement types: a port string into a
 * StrictSide, and the FeedbackPathAnalyzer quality and status enums into their counterparts here.
 * Each conversion throws when it finds no mapping instead of returning a default value.
 */
using System;
using System.IO;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    internal static class Utils
    {
        internal static StrictSide Convert(MediumConnectionSession mediumConnection, string port)
        {
            switch (port)
            {
                // Ports "0" and "1" map straight to Left and Right without reading the connection.
                case "0":
                    return StrictSide.Left;
                case "1":
                    return StrictSide.Right;
                default:
                    // Any other port is compared with each side's CommunicationPort, and the first
                    // match wins. For example, port "3" returns the side whose CommunicationPort
                    // is "3".
                    foreach (StrictSide side in mediumConnection.ConnectionState.StrictSides())
                    {
                        if (port.Equals(mediumConnection.ConnectionState.Value(side).CommunicationPort))
                        {
                            return side;
                        }
                    }

                    break;
            }

            // Reached when no side's port matches, including when the connection lists no sides.
            throw new InvalidDataException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid port value {0}", port));
        }

        internal static MeasurementQuality HafMeasurementQualityToFmmMeasurementQuality(FeedbackPathAnalyzer.MeasurementQuality input)
        {
            switch (input)
            {
                // Each analyzer quality maps to one quality here: Bad to TooNoisy, Good to Ok, a
                // stimulus that is too loud to TooMuchNoise, and one that is too weak to
                // TooLittleNoise.
                case FeedbackPathAnalyzer.MeasurementQuality.Bad:
                    return MeasurementQuality.TooNoisy;
                case FeedbackPathAnalyzer.MeasurementQuality.Good:
                    return MeasurementQuality.Ok;
                case FeedbackPathAnalyzer.MeasurementQuality.StimulusTooLoud:
                    return MeasurementQuality.TooMuchNoise;
                case FeedbackPathAnalyzer.MeasurementQuality.StimulusTooWeak:
                    return MeasurementQuality.TooLittleNoise;
                // Any other value, such as an integer cast to the enum that has no named member,
                // throws with the enum type and value in the message.
                default:
                    throw new ArgumentException(string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "No match exists for {0}.{1}",
                        input.GetType().ToString(),
                        input.ToString()));
            }
        }

        internal static MeasurementStatus HalStatusToBlStatus(FeedbackPathAnalyzer.MeasurementStatus halStatus)
        {
            switch (halStatus)
            {
                case FeedbackPathAnalyzer.MeasurementStatus.Done:
                    return MeasurementStatus.Done;
                case FeedbackPathAnalyzer.MeasurementStatus.Failure:
                    return MeasurementStatus.Error;
                // NotYetMeasured is reported as still measuring.
                case FeedbackPathAnalyzer.MeasurementStatus.NotYetMeasured:
                    return MeasurementStatus.Measuring;
                // Succeeded becomes Ready, separate from Done, so the two analyzer outcomes stay
                // distinct here.
                case FeedbackPathAnalyzer.MeasurementStatus.Succeeded:
                    return MeasurementStatus.Ready;
                case FeedbackPathAnalyzer.MeasurementStatus.Idle:
                    return MeasurementStatus.Idle;
                // Unmapped values throw rather than falling back to Idle.
                default:
                    throw new ArgumentOutOfRangeException(string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "Matching MeasurementStatus does not exist for {0} '{1}'.",
                        halStatus.GetType().ToString(),
                        halStatus.ToString()));
            }
        }
    }
}
