/*
 * Describes one download job as a value type holding destination folder, files, job id, server
 * address, status and progress, mapped to XML. A job built without an id gets Guid.Empty and
 * NotStarted, and SetJobId later assigns the id and marks it Started. Clone gives the copy its own
 * file list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
  [Serializable]
  public struct DownloadJob : ICloneable, IEquatable<DownloadJob>
  {
    public DownloadJob(string destinationFolder, DownloadJobFile[] files, Guid jobId, string serverUri)
      : this()
    {
      DestinationFolder = destinationFolder;
      // Copies the array into a new list, detaching the job from the caller's array; a null array
      // makes the List constructor throw.
      Files = new List<DownloadJobFile>(files);
      JobId = jobId;
      ServerUri = serverUri;
      Status = DownloadJobStatus.Started;
      JobProgress = new DownloadJobProgress(
        0,
        0,
        0,
        0);
    }

    public DownloadJob(string destinationFolder, DownloadJobFile[] files, string serverUri)
      : this(destinationFolder, files, Guid.Empty, serverUri)
    {
      // Replaces the Started status set by the chained constructor, since no id exists yet.
      Status = DownloadJobStatus.NotStarted;
    }

    [XmlAttribute("JobId")]
    public Guid JobId { get; set; }

    /// <summary>
    /// Not written to XML, so a job read back from XML has a null folder until one is set.
    /// </summary>
    [XmlIgnore]
    public string DestinationFolder { get; set; }

    [XmlArray("Files")]
    [XmlArrayItem("DownloadJobFile")]
    public List<DownloadJobFile> Files { get; set; }

    [XmlAttribute("Status")]
    public DownloadJobStatus Status { get; set; }

    [XmlElement("ServerUri")]
    public string ServerUri { get; set; }

    [XmlElement("JobProgress")]
    public DownloadJobProgress JobProgress { get; set; }

    public void SetJobId(Guid newJobId)
    {
      JobId = newJobId;
      Status = DownloadJobStatus.Started;
    }

    #region Overrided operators and methods

    public static bool operator ==(
      DownloadJob operand1,
      DownloadJob operand2) => operand1.Equals(operand2);

    public static bool operator !=(
      DownloadJob operand1,
      DownloadJob operand2) => !operand1.Equals(operand2);

    public override bool Equals(object obj)
    {
      if (base.Equals(obj))
      {
        return true;
      }

      if (obj == null || !(obj is DownloadJob))
      {
        return false;
      }

      DownloadJob downloadJob = (DownloadJob)obj;
      return Equals(downloadJob);
    }

    public bool Equals(DownloadJob other)
    {
      bool result = true;
      // Lists pass when they are the same list or have equal counts; the loop below then looks up
      // each entry, so [A, B] and [B, A] are equal regardless of order.
      result = result && (ReferenceEquals(Files, other.Files) || Files.Count == other.Files.Count);
      result = result && JobId.Equals(other.JobId);
      result = result && JobProgress.Equals(other.JobProgress);
      result = result && ServerUri == other.ServerUri;
      result = result && Status.Equals(other.Status);

      if (!result)
      {
        return false;
      }

      foreach (var downloadJob in Files)
      {
        result = result && other.Files.Contains(downloadJob);
      }

      return result;
    }

    public override int GetHashCode()
    {
      return HashHelper.CombineHashCodes(
        DestinationFolder,
        Files,
        JobId,
        JobProgress,
        ServerUri,
        Status);
    }
    #endregion

    public bool ContainsInstallationJob(FileInstallationJob installationJob)
    {
      // Matches on file name and a byte-by-byte signature comparison; SequenceEqual throws if
      // either Sign is null.
      return Files.Any(dj => dj.FileName.Equals(installationJob.FileName) && dj.Sign.SequenceEqual(installationJob.Sign));
    }

    #region Implementation of ICloneable

    public object Clone()
    {
      var result = (DownloadJob)MemberwiseClone();

      if (Files != null)
      {
        // Each entry's Clone is a member-wise copy, so the cloned entries still share their Sign
        // arrays with the original.
        result.Files = new List<DownloadJobFile>();

        foreach (var item in Files)
        {
          result.Files.Add((DownloadJobFile)item.Clone());
        }
      }
      return result;
    }

    #endregion
  }
}
