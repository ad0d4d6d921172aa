/*
 * Defines a region-missing exception whose three constructors pass any given message and inner
 * exception straight to the base Exception.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Login
{
    public class RegionMissingException : Exception
    {
        public RegionMissingException() { }

        public RegionMissingException(string message) : base(message) { }

        public RegionMissingException(string message, Exception innerException) : base(message, innerException) { }
    }
}
