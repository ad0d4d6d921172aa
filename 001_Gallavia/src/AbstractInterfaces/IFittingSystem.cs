using System;
using System.Collections.Generic;
using Gallavia.Common;
using Gallavia.Exceptions;
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;

namespace Gallavia.FittingSystem
{
    /// <summary>
    /// The fitting system of one measurement server (FittingService) or of the offline simulator.
    /// Requests run on worker threads and report through the events.
    /// </summary>
    public interface IFittingSystem
    {
        IEquipment networkServer { get; }

        Boolean getServerInfo();
        Boolean GetConfiguration();
        Boolean SetConfiguration(IMaxTMSPL maxtmspl);
        Boolean IsApplicationAvailable_Speechmap();
        Boolean IsApplicationAvailable_ProbeGUIDE();
        ISpeechmap getSpeechmap();
        IProbeGUIDE getProbeGUIDE();

        event EventHandler<ServerException> onServerException;
        event EventHandler<Gallavia.Exceptions.ApplicationException> onApplicationException;
        event EventHandler<UnknownException> onUnknownException;
        event EventHandler<IEquipment> onServerInfo;
        event EventHandler<IConfigurations> onGetConfiguration;
        event EventHandler<bool> onSetConfiguration;
    }

    public interface IConfigurations
    {
        List<IMaxTMSPL> maxtmspl { get; }
    }

    public interface IMaxTMSPL
    {
        String key { get; }
        String title { get; }
    }
}
