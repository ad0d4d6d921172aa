/*
 * Handles a remote "ConnectAsync" request by connecting the context's port through the transport's
 * session state. It takes the settings string and works out a session type and options. These come
 * either from one shorthand connection-option argument or from a session-type and options pair. If
 * the connect fails, the port's channel id is released through the channel selector and the
 * exception is rethrown.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using System;
using System.Linq;
using System.Threading.Tasks;

internal class ConnectFunctionExecuter : IFunctionExecuter<IRemoteAssistanceEndUserTransport>
{
    public async Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceEndUserTransport parameter)
    {
        // Single() throws unless there is exactly one string argument.
        var settings = context.Arguments.OfType<StringFunctionArgument>().Single().Value;

        SessionType sessionType;
        ConnectionOptions sessionOptions;

        // SingleOrDefault gives null when an argument is absent but throws when two of the same
        // type are present. If the shorthand option is present, it wins and any session-type or
        // options arguments are ignored.
        var connectionOptionArg = context.Arguments.OfType<ConnectionOptionFunctionArgument>().SingleOrDefault();
        var sessionTypeArg = context.Arguments.OfType<SessionTypeFunctionArgument>().SingleOrDefault();
        var connectionOptionsArg = context.Arguments.OfType<ConnectionOptionsFunctionArgument>().SingleOrDefault();
        if (connectionOptionArg != null)
        {
            switch (connectionOptionArg.Value)
            {
                // EnterLocked maps to a Main session with both the locked flag and the high-speed
                // programming flag set.
                case ConnectionOption.EnterLocked:
                    sessionType = SessionType.Main;
                    sessionOptions = new ConnectionOptions { EnterLocked = true, EnterHighSpeedProgrammingMode = true };
                    break;
                case ConnectionOption.EnterStartupMode:
                    sessionType = SessionType.Startup;
                    sessionOptions = new ConnectionOptions();
                    break;
                default:
                    throw new InvalidOperationException("Invalid connectionOptionArg");
            }
        }
        else
        {
            // Without the shorthand, both members of the pair are required; one alone is rejected.
            if (sessionTypeArg == null || connectionOptionsArg == null)
            {
                throw new InvalidOperationException("either a ConnectionOptionFunctionArgument or SessionTypeFunctionArgument and SessionOptionsFunctionArgument must be set.");
            }

            sessionType = sessionTypeArg.Value;
            sessionOptions = connectionOptionsArg.Value;
        }

        try
        {
            await parameter.SessionState.ConnectAsync(
                            context.Port,
                            settings,
                            sessionType,
                            sessionOptions).ConfigureAwait(false);
        }
        catch
        {
            // The channel id is released only when connecting fails. On success it stays held
            // until DisconnectFunctionExecuter releases it. A bare throw keeps the original stack
            // trace.
            parameter.ChannelSelector.ReleaseChannelId(context.Port);
            throw;
        }

        return null;
    }

    public string FunctionName => "ConnectAsync";
}
