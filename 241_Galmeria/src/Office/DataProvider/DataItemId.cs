/*
 * Data item kinds; with no explicit values they number from zero in declaration order.
 */
namespace Galmeria.Office.DataProvider
{
    public enum DataItemId
    {
        MeasurementData,
        ClientProfile,
        SelectionData,
        FittingData,
        RemoteControl,
        DataLogging,
        InSituRECDMeasurement
    }
}
