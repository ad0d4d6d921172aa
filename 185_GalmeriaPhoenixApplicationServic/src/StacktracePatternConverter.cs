/*
 * A log4net pattern converter that writes a logged event's exception, passed through Demystify, as
 * one line. Events without an exception write nothing.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using log4net.Layout.Pattern;
    using System.IO;

    public class StacktracePatternConverter : PatternLayoutConverter
    {
        protected override void Convert(TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
        {
            var exception = loggingEvent.ExceptionObject;
            if (exception is null)
            {
                return;
            }

            writer.WriteLine(exception.Demystify());
        }
    }
}
