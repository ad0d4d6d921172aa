namespace Syrora.MpHal.Logging.Sensors
{
  /// <summary>
  /// Base interface for sensors.
  /// </summary>
  public interface ISensor
  {
    string SensorType { get; }

    string SensorName { get; }

    /// <summary>
    /// Settable so that serialization can record which serializer produced the XML.
    /// </summary>
    string SerializerType { get; set; }

    string Description { get; set; }
  }
}
