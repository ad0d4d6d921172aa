/*
 * Declares two version lookups: remoting versions per participant, and one negotiated
 * System.Version that takes no input.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IHalVersionsProvider
    {
        HalRemotingVersions GetVersions(Participant current);
    }

    public interface IRemoteNegotiatedVersionProvider
    {
        System.Version GetNegotiatedVersion();
    }
}
