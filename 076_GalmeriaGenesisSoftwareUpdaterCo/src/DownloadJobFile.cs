/*
 * Describes one file of a download job, with name, size, customer, application and manufacturer
 * names, language, private label and current and previous signatures mapped to XML elements.
 * Equality checks the names, customer, both signatures and size, and leaves Language and
 * PrivateLabel out, as the hash does.
 */
using Galmeria.Genesis.SoftwareUpdater.Common.SignVerification;
using System;
using System.Xml.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
  [Serializable]
  public struct DownloadJobFile : ICloneable, IEquatable<DownloadJobFile>
  {
    /// <summary>
    /// Language, PrivateLabel, ApplicationName and Manufacturer stay null until set through their
    /// properties.
    /// </summary>
    public DownloadJobFile(string fileName, uint size, string customer, byte[] sign, byte[] signOld = null)
      : this()
    {
      FileName = fileName;
      Size = size;
      Customer = customer;
      Sign = sign;
      SignOld = signOld;
    }

    #region Overrided operators and methods

    public static bool operator ==(
      DownloadJobFile operand1,
      DownloadJobFile operand2) => operand1.Equals(operand2);

    public static bool operator !=(
      DownloadJobFile operand1,
      DownloadJobFile operand2) => !operand1.Equals(operand2);

    public override bool Equals(object obj)
    {
      if (!(obj is DownloadJobFile))
      {
        return false;
      }

      // ValueType's field-wise comparison gives a quick true when every field matches, with arrays
      // matched by reference; otherwise the typed Equals compares array contents.
      if (base.Equals(obj))
      {
        return true;
      }

      DownloadJobFile downloadJobFile = (DownloadJobFile)obj;

      return Equals(downloadJobFile);
    }

    #endregion

    #region Implementation of IEquatable<in DownloadJobFile>

    public bool Equals(DownloadJobFile other)
    {
      // Strings count as equal when both are null or both hold equal text, so a null Manufacturer
      // against a named one makes the files differ.
      if ((FileName == null ? other.FileName != null : !FileName.Equals(other.FileName))
        || (ApplicationName == null ? other.ApplicationName != null : !ApplicationName.Equals(other.ApplicationName))
        || (Manufacturer == null ? other.Manufacturer != null : !Manufacturer.Equals(other.Manufacturer))
        || (Customer == null ? other.Customer != null : !Customer.Equals(other.Customer))
        || !SignHelper.CompareBytesArray(Sign, other.Sign)
        || !SignHelper.CompareBytesArray(SignOld, other.SignOld))
      {
        return false;
      }

      // Size decides only after every name and signature has matched.
      return Size.Equals(other.Size);
    }

    #endregion

    #region Overrided methods

    /// <summary>
    /// Only the signature's length goes into the hash, not its bytes, so files that differ only in
    /// signature bytes of equal length share a hash.
    /// </summary>
    public override int GetHashCode()
    {
      /*
       * Because we also have a Language and PrivateLabel which should
       * be taken into account. But when we get the language, we need
       * to download the neutral (original) file first. There can only
       * be one neutral file, so the others need to be removed first.
       * 
       * So because of this, the Language and PrivateLabel properties
       * need to be excluded from getting the HashCode.
       */
      return HashHelper.CombineHashCodes(
        FileName,
        Customer,
        Sign == null ? 0 : Sign.Length,
        Size);
    }

    #endregion

    #region Serialized Properties

    [XmlElement("FileName")]
    public string FileName { get; set; }

    [XmlElement("Size")]
    public uint Size { get; set; }

    [XmlElement("Language", IsNullable = true)]
    public string Language { get; set; }

    [XmlElement("PrivateLabel", IsNullable = true)]
    public string PrivateLabel { get; set; }

    [XmlElement("Customer", IsNullable = false)]
    public string Customer { get; set; }

    [XmlElement("ApplicationName", IsNullable = true)]
    public string ApplicationName { get; set; }

    [XmlElement("Manufacturer", IsNullable = true)]
    public string Manufacturer { get; set; }

    [XmlElement("Sign")]
    public byte[] Sign { get; set; }

    [XmlElement("SignOld", IsNullable = false)]
    public byte[] SignOld { get; set; }

    #endregion

    #region Implementation of ICloneable

    /// <summary>
    /// Strings and the Sign and SignOld arrays are shared with the original, not duplicated.
    /// </summary>
    public object Clone() => MemberwiseClone();

    #endregion
  }
}
