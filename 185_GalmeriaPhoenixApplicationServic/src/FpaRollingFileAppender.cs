/*
 * Rolling file appender that starts a new file when a rendered message contains "FPALogging1": the
 * current file is rolled into backups first, so the marker event opens the fresh file.
 */
using log4net.Appender;
using log4net.Core;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public class FpaRollingFileAppender : RollingFileAppender
    {
        public FpaRollingFileAppender()
        {
            ImmediateFlush = true;
            LockingModel = new MinimalLock();
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            var message = loggingEvent.RenderedMessage;
            if (message != null && message.Contains("FPALogging1")) 
            {
                CloseFile();
                RollOverRenameFiles(File);
                SafeOpenFile(File, false);
            }

            base.Append(loggingEvent);
        }
    }
}
