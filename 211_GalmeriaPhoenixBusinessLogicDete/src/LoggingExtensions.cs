/*
 * Adds two ILogging helpers: one writes an Info entry carrying the compiler-supplied name of the
 * calling member, and the other warns that a session id has no session data.
 */
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public static class LoggingExtensions
    {
        public static void ThisMethodCall(this ILogging logger, [CallerMemberName] string callerName = null)
        {
            logger.Info("DetectConnectManager.MethodCall." + callerName);
        }

	    public static void WarnNoSession(this ILogging logger, string sessionId)
	    {
			logger.Warn("No session data for the session {0}", sessionId);
		}
    }
}
