using System;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// One problem met while importing a Noah file, and the client it concerns when known.
    /// </summary>
    public class NoahFileImportError : INoahFileImportError
    {
        public NoahFileImportError(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ClientNumber { get; set; }

        public string ClientName { get; set; }

        public DateTime ClientBirthdate { get; set; }

        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(ClientNumber) ? ErrorMessage : ClientNumber + " " + ClientName + ": " + ErrorMessage;
        }
    }
}
