namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
  using System;
  using System.Runtime.Serialization;

  using Galmeria.Phoenix.DataDictionary;

  /// <summary>
  /// Includes the details of the communication between the gateway and the tester.
  /// </summary>
  [DataContract]
  [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.CompanyView)]
  public sealed class CommunicationErrorInfo: IEquatable<CommunicationErrorInfo>
  {
    /// <summary>
    /// Gets or sets the communication error code sent from diagnostic tester.
    /// </summary>
    [DataMember]
    [DataDictionary(Description = "CommunicationErrorCode",  ValidFrom = "20.2")]
    public CommunicationErrorCode ErrorCode { get; set; }

    /// <summary>
    /// Gets or sets the further communication error info sent from diagnostic tester.
    /// </summary>
    [DataMember]
    [DataDictionary(ValidFrom = "20.2")]
    public string AdditionalInfo { get; set; }

    /// <inheritdoc />
    public bool Equals(CommunicationErrorInfo other)
    {
      // Cast to object so this null test is a plain reference check and does not go through the
      // overloaded == operator.
      if ((object)other == null)
      {
        return false;
      }

      // string.Equals compares ordinally and treats two null values as equal.
      return ErrorCode == other.ErrorCode && string.Equals(AdditionalInfo, other.AdditionalInfo);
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

      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((CommunicationErrorInfo)obj);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      // Hashes the same two fields that Equals compares, so equal instances always get equal hash
      // codes.
      return ((int)ErrorCode * 397) ^ (AdditionalInfo != null ? AdditionalInfo.GetHashCode() : 0);
    }

    /// <inheritdoc />
    public static bool operator ==(CommunicationErrorInfo left, CommunicationErrorInfo right)
    {
      // Static object.Equals returns true for two nulls and false for one null before calling the
      // override.
      return Equals(left, right);
    }

    /// <inheritdoc />
    public static bool operator !=(CommunicationErrorInfo left, CommunicationErrorInfo right)
    {
      return !Equals(left, right);
    }
  }
}
