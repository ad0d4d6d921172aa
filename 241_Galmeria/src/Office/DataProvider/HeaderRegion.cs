/*
 * Integer offsets naming header regions for signal, signal output, measured ear and hearing
 * instrument condition values.
 */
namespace Galmeria.Office.DataProvider
{
    internal enum HeaderRegion : int
    {
        Signal1 = 0,
        Signal2 = 1,

        SignalOutput1 = 8,
        SignalOutput2 = 9,

        MeasuredEar = 8,

        HearingInstrumentCondition1 = 32,
        HearingInstrumentCondition2 = 33
    }
}
