/*
 * Forwards error and debug strings to the logger for CSharpCallbacks, at Error and Debug level.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance;

using global::Galmeria.Phoenix.CommonUI;

public class CSharpCallbacks
{
    public void OnError(string err)
    {
        LoggingExtensions.Logger<CSharpCallbacks>().Error(err);
    }

    public void OnDebug(string msg)
    {
        LoggingExtensions.Logger<CSharpCallbacks>().Debug(msg);
    }
}
