using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Thrown when a data provider is asked for data it does not hold or cannot store.
    /// </summary>
    public class OasDataProviderException : Exception
    {
        public OasDataProviderException()
        {
        }

        public OasDataProviderException(string message) : base(message)
        {
        }

        public OasDataProviderException(Exception innerException) : base(innerException.Message, innerException)
        {
        }

        public OasDataProviderException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
