namespace Galmeria.Office.Noah4
{
    /// <summary>
    /// One point of a Noah real-ear measurement: its frequency and the measured input and output
    /// levels (32767, -32767 and -32766 mark a point without a measurement).
    /// </summary>
    public struct MeasurementPoint
    {
        public double Freq { get; set; }

        public double Input { get; set; }

        public double Output { get; set; }
    }
}
