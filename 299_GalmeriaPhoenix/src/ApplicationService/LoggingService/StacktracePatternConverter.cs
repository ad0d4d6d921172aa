/*
 * log4net pattern converter that writes the logging event's exception as Exception.ToString
 * renders it (message plus stack trace), followed by a newline. Events with no exception object,
 * or one that is not an Exception, write nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using log4net.Core;
using log4net.Layout.Pattern;

namespace Galmeria.Phoenix.ApplicationService.LoggingService;

[ExcludeFromCodeCoverage]
public class StacktracePatternConverter : PatternLayoutConverter
{
    protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
    {
        object exceptionObject = loggingEvent.ExceptionObject;
        if (exceptionObject == null)
        {
            return;
        }
        if (exceptionObject is Exception ex)
        {
            string stackTrace = ex.ToString();
            writer.WriteLine(stackTrace);
        }
    }
}
