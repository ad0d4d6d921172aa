/*
 * Numbers the kinds of stored data item. Selection, LoggingData and RealEarMeasurement are aliases
 * sharing values 2, 5 and 6, and None continues at 7.
 */
namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum DataItemType
  {
    MeasurementData = 0,
    ClientProfile,
    SelectionData,
    FittingData,
    RemoteControl,
    DataLogging,
    InSituRECDMeasurement,
    Selection = SelectionData,
    LoggingData = DataLogging,
    RealEarMeasurement = InSituRECDMeasurement,
    None = 7,
    FittingParadigm = 8,
    LowFrequencyFit = 9,
    PropertyList = 11,
    LatestPropertyListStatus = 12,
    SubjectAudiogramStatusReason = 13
  }
}
