using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Writes every trace call as one text line: a space-separated header followed by the
    /// XML-escaped message.
    /// </summary>
    public class XXXWriterTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// Cached once per listener instance.
        /// </summary>
        private readonly string machineName = Environment.MachineName;

        public XXXWriterTraceListener(Stream stream)
            : base(stream)
        {
        }

        public XXXWriterTraceListener(Stream stream, string name)
            : base(stream, name)
        {
        }

        public XXXWriterTraceListener(TextWriter writer)
            : base(writer)
        {
        }

        public XXXWriterTraceListener(TextWriter writer, string name)
            : base(writer, name)
        {
        }

        /// <summary>
        /// Falls back to a file beside the application base directory when the base constructor
        /// left no writer. The name is concatenated, so it must be relative with no leading
        /// separator.
        /// </summary>
        public XXXWriterTraceListener(string filename)
            : base(filename)
        {
            if (this.Writer == null)
            {
                this.Writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + filename);
            }
        }

        public XXXWriterTraceListener(string filename, string name)
            : base(filename, name)
        {
            if (this.Writer == null)
            {
                this.Writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + filename);
            }
        }
        /// <summary>
        /// Writes the message as an information event line, including the header.
        /// </summary>
        /// <param name="message"> trace message</param>
        public override void Write(string message)
        {
            // Write is routed to WriteLine, so partial writes never share a line; each call
            // becomes its own event line.
            this.WriteLine(message);
        }
        /// <summary>
        /// Writes the message as an information event line, including the header.
        /// </summary>
        /// <param name="message"> trace message</param>
        public override void WriteLine(string message)
        {
            // This call ends up in our custom TraceEvent, which writes the header
            TraceEvent(null, "-", TraceEventType.Information, 0, message);
        }

        /// <summary>
        /// Writes the failure message, followed by its detail message, as an error event line.
        /// </summary>
        /// <param name="message">Failure message</param>
        /// <param name="detailMessage">Detail message, may be null</param>
        public override void Fail(string message, string detailMessage)
        {
            StringBuilder msg = new StringBuilder(message);

            // A null detail leaves only the failure message, with no trailing space.
            if (detailMessage != null)
            {
                msg.Append(" ");
                msg.Append(detailMessage);
            }

            TraceEvent(null, "-", TraceEventType.Error, 0, msg.ToString());
        }

        /// <summary>
        /// Writes a trace event line: the header followed by the formatted, escaped message.
        /// </summary>
        /// <param name="eventCache">Context information that is provided by the logging application</param>
        /// <param name="source">Source that provided the trace message</param>
        /// <param name="eventType">Event Type for the trace message</param>
        /// <param name="id">Trace message Id</param>
        /// <param name="format">format string</param>
        /// <param name="args">Arguments to format</param> 
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // A filter that rejects the event suppresses the whole line, header included.
            if (this.Filter != null && this.Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null) == false)
            {
                return;
            }
        
            // Write header
            WriteHeader(source, eventType, id, eventCache, Guid.Empty);

            string msg;
            // Only formats when args are given, with the invariant culture; a null args array
            // writes the format text verbatim.
            if (args != null)
            {
                msg = String.Format(CultureInfo.InvariantCulture, format, args);
            }
            else
            {
                msg = format;
            }

            // Write message
            WriteEscaped(msg);

            // Write footer
            InternalWrite(Environment.NewLine);
        }


        /// <summary>
        /// Writes a trace event line: the header followed by the escaped message.
        /// </summary>
        /// <param name="eventCache">Context information that is provided by the logging application</param>
        /// <param name="source">Source that provided the trace message</param>
        /// <param name="eventType">Event Type for the trace message</param>
        /// <param name="id">Trace message Id</param>
        /// <param name="message">Trace message</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (this.Filter != null && this.Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null) == false)
            {
                return;
            }

            // Write header
            WriteHeader(source, eventType, id, eventCache, Guid.Empty);

            // Write message
            WriteEscaped(message);

            // Write footer
            InternalWrite(Environment.NewLine);
        }


        /// <summary>
        /// Writes a trace data line: the header followed by the escaped data.
        /// </summary>
        /// <param name="eventCache">Context information that is provided by the logging application</param>
        /// <param name="source">Source that provided the trace message</param>
        /// <param name="eventType">Event Type for the trace message</param>
        /// <param name="id">Trace message Id</param>
        /// <param name="data">data associated with message</param>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // A null data object still produces a header-only line.
            if (this.Filter != null && this.Filter.ShouldTrace(eventCache, source, eventType, id, null, null, data, null) == false)
            {
                return;
            }

            // Write header
            WriteHeader(source, eventType, id, eventCache, Guid.Empty);

            // Write trace data. 
            if (data != null)
            {
                this.WriteData(data);
            }

            // Write footer
            InternalWrite(Environment.NewLine);
        }


        /// <summary>
        /// Writes a trace data line: the header followed by the escaped data items, separated by commas.
        /// </summary>
        /// <param name="eventCache">Context information that is provided by the logging application</param>
        /// <param name="source">Source that provided the trace message</param>
        /// <param name="eventType">Event Type for the trace message</param>
        /// <param name="id">Trace message Id</param>
        /// <param name="data">data associated with message</param>
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            if (this.Filter != null && this.Filter.ShouldTrace(eventCache, source, eventType, id, null, null, null, data) == false)
            {
                return;
            }

            // Write header
            WriteHeader(source, eventType, id, eventCache, Guid.Empty);

            // Write trace data
            if (data != null)
            {
                // Null items are skipped, but the separator test uses the index, so a null first
                // item makes the line start with ", ".
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] != null)
                    {
                        if (i != 0)
                        {
                            InternalWrite(", ");
                        }

                        this.WriteData(data[i]);
                    }
                }
            }

            // Write footer
            InternalWrite(Environment.NewLine);
        }

        private void WriteData(object data)
        {
            WriteEscaped(data.ToString());
        }

        /// <summary>
        /// Close the writer listener
        /// </summary>
        public override void Close()
        {
            base.Close();
        }


        /// <summary>
        /// Writes a transfer event line: the header, including the related activity, followed by the escaped message.
        /// </summary>
        /// <param name="eventCache">Context information that is provided by the logging application</param>
        /// <param name="source">Source that provided the trace message</param>
        /// <param name="id">Trace message Id</param>
        /// <param name="message">Trace message</param>
        /// <param name="relatedActivityId">GUID for the activity that is initiating the transfer</param>
        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            if (this.Filter != null && this.Filter.ShouldTrace(eventCache, source, TraceEventType.Transfer, id, message, null, null, null) == false)
            {
                return;
            }

            // Write header
            WriteHeader(source, TraceEventType.Transfer, id, eventCache, relatedActivityId);

            // Write message
            WriteEscaped(message);

            // Write footer
            InternalWrite(Environment.NewLine);
        }
        /// <summary>
        /// Writes the line header: local time, timestamp, source, process id, thread id, activity id,
        /// related activity id, event type and message id, separated by spaces.
        /// </summary>
        /// <param name="source">Logging source component</param>
        /// <param name="eventType">Trace event that initiated the current logging operation</param>
        /// <param name="id">Messages identifier</param>
        /// <param name="eventCache">Provides a trace context</param>
        /// <param name="relatedActivityId">GUID for the activity that is initiating the transfer</param>
        private void WriteHeader(string source, TraceEventType eventType, int id, TraceEventCache eventCache, Guid relatedActivityId)
        {
            // Callers such as WriteLine and Fail pass null, so a fresh cache supplies time,
            // process and thread.
            if (eventCache == null)
            {
                eventCache = new TraceEventCache();
            }

            StringBuilder sb = new StringBuilder();
            // Round-trip "o" format in local time keeps the offset, so lines sort and compare
            // across time zones.
            sb.Append(eventCache.DateTime.ToLocalTime().ToString("o", CultureInfo.InvariantCulture));
                                                                               sb.Append(" ");
			sb.Append(eventCache.Timestamp.ToString())                                           ;sb.Append(" ");
			sb.Append(source)                                                                    ;sb.Append(" ");
			sb.Append(eventCache.ProcessId.ToString())                                           ;sb.Append(" ");
			sb.Append(eventCache.ThreadId)                                                       ;sb.Append(" ");
			// Taken from the current thread rather than the event cache, so it reflects the
			// activity at write time.
			sb.Append(Trace.CorrelationManager.ActivityId.ToString("B"))                         ;sb.Append(" ");
            // Guid.Empty for all events except transfers, keeping the column count fixed.
            sb.Append(relatedActivityId.ToString("B"))                                           ;sb.Append(" ");
            sb.Append(eventType.ToString())                                                      ;sb.Append(" ");
			sb.Append(id.ToString())                                                             ;sb.Append(" ");
            InternalWrite(sb.ToString());
        }

        /// <summary>
        /// Writes a string of characters, first escaping any "funny" characters and 
        /// then writing them.
        /// </summary>
        /// <param name="str">The string to write.</param>
        private void WriteEscaped(string str)
        {
            // Escapes XML-special characters so the message cannot be confused with markup when
            // the log is parsed.
            InternalWrite(System.Security.SecurityElement.Escape(str));
        }

        /// <summary>
        /// Just writes directly to the writer
        /// </summary>
        private void InternalWrite(string message)
        {
            // A missing writer silently drops output instead of throwing.
            if (this.Writer != null)
            {
                Writer.Write(message);
            }
        }

    }
}
