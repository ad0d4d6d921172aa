/*
 * Writes each message at log4net Info level to the logger named "OFULogging", passing its own type
 * as log4net's caller boundary.
 */
using log4net;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.LoggingService;

[Export(typeof(IOFULogging), IsSingleton = true)]
public class OFULogging : IOFULogging
{
    public ILog logger;

    [ImportingConstructor]
    public OFULogging()
    {
        logger = LogManager.GetLogger("OFULogging");
    }

    public void Log(string logMessage)
    {
        logger?.Logger.Log(typeof(OFULogging), log4net.Core.Level.Info, logMessage, null);
    }
}
