/*
 * Contract for a fitting simulator. It exposes the network server's equipment and returns
 * Speechmap and ProbeGUIDE objects. It raises events for application, server and unknown
 * exceptions and for server info.
 */
using System;

using Gallavia.Common;
using Gallavia.Exceptions;
using Gallavia.Speechmap;
using Gallavia.ProbeGUIDE;

namespace Gallavia.FittingSimulator
{
    public interface IFittingSimulator
    {
        IEquipment networkServer { get; }

        ISpeechmap getSpeechmap();

        IProbeGUIDE getProbeGUIDE();

        #region events

        event EventHandler<Gallavia.Exceptions.ApplicationException> onApplicationException;

        event EventHandler<ServerException> onServerException;

        event EventHandler<UnknownException> onUnknownException;

        event EventHandler<IEquipment> onServerInfo;

        #endregion
    }
}
