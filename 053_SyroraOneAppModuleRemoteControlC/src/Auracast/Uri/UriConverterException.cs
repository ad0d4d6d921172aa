/*
 * Exception that carries a UriError telling callers which URI rule failed; every constructor sets
 * Error, and it defaults to Unknown.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri
{
    public sealed class UriConverterException : Exception
    {
        public UriConverterException()
        {
            Error = UriError.Unknown;
        }
        public UriConverterException(UriError error)
        {
            Error = error;
        }

        public UriConverterException(UriError error, string message) : base(message)
        {
            Error = error;
        }

        public UriConverterException(UriError error, string message, Exception inner) : base(message, inner)
        {
            Error = error;
        }

        /// <summary>
        /// Set once in a constructor and read-only afterwards.
        /// </summary>
        public UriError Error { get; }
    }
}
