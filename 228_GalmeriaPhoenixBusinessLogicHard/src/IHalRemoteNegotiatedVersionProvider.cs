/*
 * Declares a setter that hands in a negotiated remoting version.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IHalRemoteNegotiatedVersionProvider
    {
        void SetNegotiatedVersion(Version version);
    }
}
