namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// Defines a ranked CommunicationMedium Device
  /// </summary>
  [DataContract]
  public sealed class ProgrammingMediumDevice: IEquatable<ProgrammingMediumDevice>
  {
    /// <summary>
    /// Gets or sets the Name of the device
    /// </summary>
    [DataMember]
    public string MediumName { get; set; }

    /// <summary>
    /// Gets or sets the available communication descriptions
    /// </summary>
    [DataMember]
    public CommunicationMediumDescription CommunicationMediumDescription { get; set; }

    /// <summary>
    /// Gets or sets the serial number of the device
    /// </summary>
    [DataMember]
    public string SerialNumber { get; set; }

    /// <summary>
    /// Gets or sets the DLL version
    /// </summary>
    [DataMember]
    public string DLLVersion { get; set; }

    /// <summary>
    /// Gets or sets the Firmware version
    /// </summary>
    [DataMember]
    public string FirmwareVersion { get; set; }

    /// <summary>
    /// Gets or sets the Hardware version
    /// </summary>
    [DataMember]
    public string HardwareVersion { get; set; }

    /// <summary>
    /// Gets or sets the Available Firmware version
    /// </summary>
    [DataMember]
    public string AvailableFirmwareVersion { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether gets or sets the flag indicating if the firmware needs to be updated.
    /// If true -> requires firmware update, else no firmware update.
    /// </summary>
    [DataMember]
    public bool? FirmwareUpgradeNeeded { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether Gets or sets a flag indicating if the medium firmware is outdated.
    /// </summary>
    [DataMember]
    public bool FirmwareOutdated { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether Gets or sets a flag indicating if the medium is available or have failed during initialization.
    /// </summary>
    [DataMember]
    public bool AvailabilityStatus { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the Communicator is using high speed protocol.
    /// </summary>
    [DataMember]
    public bool IsHighSpeed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the programming medium is connected over USB.
    /// </summary>
    [DataMember]
    public bool IsUsb { get; set; }

    /// <inheritdoc />
    public bool Equals(ProgrammingMediumDevice other)
    {
      // Cast to object keeps the overloaded == operator out of this null test.
      if ((object)other == null)
      {
        return false;
      }

      // Compares only the name, description, serial number and version fields. The firmware,
      // availability, speed and USB flags are ignored, so devices differing only in those are
      // equal. CommunicationMediumDescription on this instance must not be null, as its Equals is
      // called directly.
      return string.Equals(this.MediumName, other.MediumName) && this.CommunicationMediumDescription.Equals(other.CommunicationMediumDescription)
             && string.Equals(this.SerialNumber, other.SerialNumber) && string.Equals(this.DLLVersion, other.DLLVersion)
             && string.Equals(this.FirmwareVersion, other.FirmwareVersion) && string.Equals(this.HardwareVersion, other.HardwareVersion)
             && string.Equals(this.AvailableFirmwareVersion, other.AvailableFirmwareVersion);
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // Requires an exact type match; the class is sealed, so this only rejects other types.
      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((ProgrammingMediumDevice)obj);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // Mixes the same seven fields as Equals, using the 397 multiplier. All of them are settable,
      // so changing one after the device is stored in a hash-based collection leaves it under the
      // old hash. Throws if CommunicationMediumDescription is null.
      return ((((((((((((this.MediumName?.GetHashCode() ?? 0) * 397) ^ this.CommunicationMediumDescription.GetHashCode()) * 397) ^ (this.SerialNumber?.GetHashCode() ?? 0)) * 397)
             ^ (this.DLLVersion?.GetHashCode() ?? 0)) * 397)
             ^ (this.FirmwareVersion?.GetHashCode() ?? 0)) * 397) ^ (this.HardwareVersion?.GetHashCode() ?? 0)) * 397) ^ (this.AvailableFirmwareVersion?.GetHashCode() ?? 0);
    }

    /// <inheritdoc />
    public static bool operator ==(ProgrammingMediumDevice left, ProgrammingMediumDevice right)
    {
      // Static object.Equals handles null on either side before calling the override.
      return Equals(left, right);
    }

    /// <inheritdoc />
    public static bool operator !=(ProgrammingMediumDevice left, ProgrammingMediumDevice right)
    {
      return !Equals(left, right);
    }
  }
}
