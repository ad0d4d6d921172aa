/*
 * Holds the measurement conditions of one Noah audiogram as plain settable properties: two signal
 * types, two signal outputs, two hearing instrument conditions and the measured ear. The class
 * does no checking or conversion of its own.
 */
namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// The measurement conditions read from a Noah audiogram header.
    /// </summary>
    public class NoahAudiogramMeasurementDetails
    {
        public NoahConditions.SignalType Signal1 { get; set; }

        public NoahConditions.SignalType Signal2 { get; set; }

        public NoahConditions.SignalOutput SignalOutput1 { get; set; }

        public NoahConditions.SignalOutput SignalOutput2 { get; set; }

        public NoahConditions.EarSide MeasuredEar { get; set; }

        public NoahConditions.HearingInstrumentCondition HearingInstrumentCondition1 { get; set; }

        public NoahConditions.HearingInstrumentCondition HearingInstrumentCondition2 { get; set; }
    }
}
