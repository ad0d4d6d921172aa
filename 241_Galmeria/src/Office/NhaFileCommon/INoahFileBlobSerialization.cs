using System.Collections.Generic;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface for blob serialization.
    /// </summary>
    public interface INoahFileBlobSerialization
    {
        /// <summary>
        /// Deserialize blob
        /// </summary>
        /// <param name="errors">Errors gathered during deserialization</param>
        void Deserialize(IList<INoahFileImportError> errors);

        /// <summary>
        /// Serialize blob.
        /// </summary>
        void Serialize();
    }
}
