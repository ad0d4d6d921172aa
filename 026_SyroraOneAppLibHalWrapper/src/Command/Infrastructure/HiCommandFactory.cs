/*
 * Resolves command instances from the DryIoc container. It prefers a registration keyed by the
 * protocol reported for the selected instruments and falls back to an unkeyed registration. Both
 * lookups use IfUnresolved.ReturnDefault, so a missing registration yields null instead of an
 * exception, and only the fallback logs a warning.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using DryIoc;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal sealed class HiCommandFactory(
    ISessionStateTracker sessionStateTracker,
    IAppLogger<HiCommandFactory> logger,
    IResolver resolver) : IHiCommandFactory
{
    public T CreateCommand<T, TParam, TResult>()
        where T : class, IHiCommand<TParam, TResult>
    {
        return CreateCommandInternal<T>();
    }

    public T CreateStateChangingCommand<T, TParam>() where T : class, IStateChangingCommand<TParam>
    {
        return CreateCommandInternal<T>();
    }
        
    /// <summary>
    /// Example: if a protocol is present and a keyed registration exists, that instance is
    /// returned; with no protocol, or no keyed match, the plain registration is resolved.
    /// </summary>
    private T CreateCommandInternal<T>() where T : class
    {
        var command = TryCreateProtocolBasedCommand<T>();
            
        if (command is null)
        {
            command = CreateBasicCommand<T>();
        }

        return command;
    }

    private T CreateBasicCommand<T>() where T : class
    {
        logger.Debug("Creating command of type {TypeName}", typeof(T).Name);
        var result = resolver.Resolve<T>(IfUnresolved.ReturnDefault);
        LogWarningIfNull(result);
        return result;
    }

    private T? TryCreateProtocolBasedCommand<T>() where T : class
    {
        // Read at creation time, so the chosen command depends on the session state when the call
        // is made, not when a queue later runs it.
        var protocol = sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol();
            
        logger.Debug("Creating command of type {TypeName} with protocol {protocol}", typeof(T).Name, protocol);

        if (protocol is null)
        {
            logger.Debug("Can not create protocol based command for type {TypeName} when instruments are not connected", typeof(T).Name);
            return null;
        }
 
        // The protocol value serves as the service key for the lookup.
        return resolver.Resolve<T>(protocol, IfUnresolved.ReturnDefault);
    }

    private void LogWarningIfNull<T>(T command) where T : class
    {
        if (command is null)
        {
            logger.Warning("Could not create command {TypeName}. It was not registered in container", typeof(T).Name);
        }
    }
}
