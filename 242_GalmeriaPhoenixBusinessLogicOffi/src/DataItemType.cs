namespace Galmeria.Phoenix.BusinessLogic.Office
{
  /// <summary>
  /// Values are explicit from zero and implicit after, so inserting a member shifts every later
  /// value.
  /// </summary>
  public enum DataItemType
  {
    MeasurementData = 0,
    ClientProfile,
    SelectionData,
    FittingData,
    RemoteControl,
    DataLogging,
    InSituRECDMeasurement
  }
}
