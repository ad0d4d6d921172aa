/*
 * Rolling file appender that rolls the log over after every event: each event is written and
 * flushed, then the file is closed, renamed into the backups and reopened empty.
 */
using log4net.Appender;
using log4net.Core;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public class EffectsConfigurationRollingFileAppender : RollingFileAppender
    {
        public EffectsConfigurationRollingFileAppender()
        {
            ImmediateFlush = true;
            LockingModel = new MinimalLock();
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            base.Append(loggingEvent);
            CloseFile();
            RollOverRenameFiles(File);
            SafeOpenFile(File, false);
        }
    }
}
