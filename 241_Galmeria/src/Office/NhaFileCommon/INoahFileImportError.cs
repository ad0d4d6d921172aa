using System;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface of a file import error.
    /// </summary>
    public interface INoahFileImportError
    {
        /// <summary>
        /// Client Number
        /// </summary>
        string ClientNumber { get; set; }

        /// <summary>
        /// Client Name
        /// </summary>
        string ClientName { get; set; }
      
        /// <summary>
        /// Client birthdate
        /// </summary>
        DateTime ClientBirthdate { get; set; }

        /// <summary>
        /// Error message.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Error to string
        /// </summary>
        /// <returns>Error to string representation.</returns>
        string ToString();
    }
}
