/*
 * Holds byte and file counters for a download job's progress as a value type, written as XML
 * attributes, with equality and hashing over all four counters.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
  [Serializable]
  public struct DownloadJobProgress : IEquatable<DownloadJobProgress>
  {
    #region Constructors

    /// <summary>
    /// DownloadJob's constructor passes four zeros here, giving a fresh job no total and nothing
    /// transferred.
    /// </summary>
    public DownloadJobProgress(ulong newBytesTotal, ulong newBytesTransferred, uint newFilesTotal, uint newFilesTransferred)
      : this()
    {
      BytesTotal = newBytesTotal;
      BytesTransferred = newBytesTransferred;
      FilesTotal = newFilesTotal;
      FilesTransferred = newFilesTransferred;
    }
    #endregion

    #region Serialized Properties

    [XmlAttribute]
    public ulong BytesTotal { get; set; }

    [XmlAttribute]
    public ulong BytesTransferred { get; set; }

    [XmlAttribute]
    public uint FilesTotal { get; set; }

    [XmlAttribute]
    public uint FilesTransferred { get; set; }
    #endregion

    #region Overrided operators and methods
    
    public static bool operator ==(
      DownloadJobProgress operand1,
      DownloadJobProgress operand2) => operand1.Equals(operand2);

    public static bool operator !=(
      DownloadJobProgress operand1,
      DownloadJobProgress operand2) => !operand1.Equals(operand2);

    public override bool Equals(object obj)
    {
      // ValueType's field-wise comparison returns true for any progress with identical counters;
      // other cases go through the null and type checks and then the typed Equals.
      if (base.Equals(obj))
      {
        return true;
      }

      if (obj == null || !(obj is DownloadJobProgress))
      {
        return false;
      }

      DownloadJobProgress downloadJob = (DownloadJobProgress)obj;
      return Equals(downloadJob);
    }

    public bool Equals(DownloadJobProgress other)
    {
      // Two progress values are equal only when all four counters match, so 512 of 1024 bytes
      // differs from 512 of 2048.
      return 1 == 1
          && BytesTotal == other.BytesTotal
          && BytesTransferred == other.BytesTransferred
          && FilesTotal == other.FilesTotal
          && FilesTransferred == other.FilesTransferred;
    }

    public override int GetHashCode()
    {
      return HashHelper.CombineHashCodes(
        BytesTotal,
        BytesTransferred,
        FilesTotal,
        FilesTransferred);
    }
    #endregion
  }
}
