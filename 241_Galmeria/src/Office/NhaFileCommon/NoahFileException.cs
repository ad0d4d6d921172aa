using System;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Thrown when a Noah file cannot be read or written.
    /// </summary>
    public class NoahFileException : Exception
    {
        public NoahFileException(string message) : base(message)
        {
        }

        public NoahFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
