/*
 * Defines an exception for corrupted installation files that derives from SoftwareUpdaterException
 * and passes each constructor's arguments on to its base.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
  [Serializable]
  public class CorruptedInstallationFilesException : SoftwareUpdaterException
  {
    public CorruptedInstallationFilesException()
    {
    }

    public CorruptedInstallationFilesException(string message) : base(message)
    {
    }

    public CorruptedInstallationFilesException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// Deserialization constructor, used when the exception is rebuilt from serialized data.
    /// </summary>
    protected CorruptedInstallationFilesException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
