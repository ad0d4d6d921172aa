using System;
using System.Runtime.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    /// <summary>
    /// Thrown when an update manifest cannot be read, written or converted.
    /// </summary>
    [Serializable]
    public class UpdateManifestException : SoftwareUpdaterException
    {
        public UpdateManifestException()
        {
        }

        public UpdateManifestException(string message) : base(message)
        {
        }

        public UpdateManifestException(string message, Exception inner) : base(message, inner)
        {
        }

        protected UpdateManifestException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
