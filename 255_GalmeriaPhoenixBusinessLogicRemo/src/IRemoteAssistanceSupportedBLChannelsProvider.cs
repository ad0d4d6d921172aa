/*
 * Exposes the supported Bl versions as System.Version values and the supported channels as
 * SupportedChannel records.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    public interface IRemoteAssistanceSupportedBLChannelsProvider
    {
        IEnumerable<System.Version> SupportedBlVersions { get; }
        IEnumerable<SupportedChannel> RemoteAssistanceSupportedChannels { get; }
    }
}
