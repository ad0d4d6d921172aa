/*
 * Writes the logged exception's full ToString() text (type, message and stack trace) on its own
 * line for a log4net pattern, and writes nothing when the event carries no exception.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Layout.Pattern;
using System;
using System.IO;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
  public class StacktracePatternConverter : PatternLayoutConverter
  {
    protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
    {
      if (loggingEvent.ExceptionObject == null)
        return;

      writer.WriteLine(loggingEvent.ExceptionObject.ToString());
    }
  }
}
