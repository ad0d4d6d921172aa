/*
 * Declares the ProbeGUIDE contract: fetch configurations, open or close the app, start or cancel a
 * measurement for one side, with each outcome raised through a typed event.
 */
using System;
using System.Collections.Generic;
using Gallavia.Exceptions;
using Gallavia.Speechmap;

namespace Gallavia.ProbeGUIDE
{
    public interface IProbeGUIDE
    {
        bool getAppConfigurations();
        bool setAppOpen(ISide side);
        bool setAppClose();
        bool startMeasurement(ISide side);
        bool cancelMeasurement();

        event EventHandler<ServerException> onServerException;
        event EventHandler<Gallavia.Exceptions.ApplicationException> onApplicationException;
        event EventHandler<UnknownException> onUnknownException;
        event EventHandler<IConfigs> onConfigs;
        event EventHandler<bool> onAppOpen;
        event EventHandler<bool> onAppClose;
        event EventHandler<bool> onMeasuring;
    }

    /// <summary>
    /// IConfigs offers only the sides, from which callers pick the ISide passed to setAppOpen and
    /// startMeasurement.
    /// </summary>
    public interface IConfigs
    {
        List<ISide> sides { get; }
    }
}
