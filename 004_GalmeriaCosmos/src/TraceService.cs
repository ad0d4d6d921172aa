/*
 * Wraps a System.Diagnostics TraceSource per service name and exposes one method per
 * TraceEventType. Get caches each instance in a static dictionary, so callers asking for the same
 * name share one source and switch. The public tracing methods are marked Conditional, so their
 * calls vanish from callers compiled without TRACE; Verbose is the exception and is kept when
 * either TRACE or DEBUG is defined. The format overloads build the text first and then go through
 * the plain message overloads.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Galmeria.Cosmos
{
    public class TraceService
    {
        private TraceSource traceSource;
        private SourceSwitch sourceSwitch;

        /// <summary>
        /// Static registry shared by all callers, keyed by the exact service name string.
        /// </summary>
        private static IDictionary<string, TraceService> services = new ConcurrentDictionary<string, TraceService>();

        public static TraceService Get(string serviceName)
        {
            TraceService service = null;

            if (!services.TryGetValue(serviceName, out service))
            {
                service = new TraceService(serviceName);
                services[serviceName] = service;
            }

            return service;
        }

        private TraceService(string serviceName)
        {
            this.traceSource = new TraceSource(serviceName);
            // The switch has the same name as the source, so a configured switch of that name
            // controls which events pass.
            this.sourceSwitch = new SourceSwitch(serviceName);

            this.traceSource.Switch = this.sourceSwitch;
        }

        [Conditional("TRACE")]
        public void Critical(int id, string message)
        {
            this.TraceEvent(TraceEventType.Critical, id, message);
        }

        [Conditional("TRACE")]
        public void Error(int id, string message)
        {
            this.TraceEvent(TraceEventType.Error, id, message);
        }

        [Conditional("TRACE")]
        public void Warning(int id, string message)
        {
            this.TraceEvent(TraceEventType.Warning, id, message);
        }

        [Conditional("TRACE")]
        public void Warning(int id, string format, params object[] args)
        {
            StringBuilder sb = new StringBuilder();

            // With an empty args array the format text is logged as it stands and braces in it are
            // not interpreted; with args, e.g. Warning(1, "{0} ms", 5), it logs "5 ms".
            if (args.Length > 0)
            {
                // A format error is swallowed and leaves the StringBuilder empty, so an empty
                // message is traced instead of an exception being thrown.
                try
                {
                    sb.AppendFormat(format, args);
                }
                catch
                {
                    // Simply ignore during the string formatting. 
                }
            }
            else
            {
                sb.Append(format);
            }

            this.Warning(id, sb.ToString());
        }

        [Conditional("TRACE")]
        public void Information(int id, string message)
        {
            this.TraceEvent(TraceEventType.Information, id, message);
        }

        [Conditional("TRACE")]
        public void Information(int id, string format, params object[] args)
        {
            StringBuilder sb = new StringBuilder();

            // Same handling as the Warning overload: empty args log the text unformatted, and a
            // format error yields an empty message.
            if (args.Length > 0)
            {
                try
                {
                    sb.AppendFormat(format, args);
                }
                catch
                {
                    // Simply ignore during the string formatting. 
                }
            }
            else
            {
                sb.Append(format);
            }

            this.Information(id, sb.ToString());
        }

        [Conditional("TRACE")]
        [Conditional("DEBUG")]
        public void Verbose(int id, string message)
        {
            this.TraceEvent(TraceEventType.Verbose, id, message);
        }

        [Conditional("TRACE")]
        public void Start(int id, string message)
        {
            this.TraceEvent(TraceEventType.Start, id, message);
        }

        [Conditional("TRACE")]
        public void Stop(int id, string message)
        {
            this.TraceEvent(TraceEventType.Stop, id, message);
        }

        [Conditional("TRACE")]
        public void Suspend(int id, string message)
        {
            this.TraceEvent(TraceEventType.Suspend, id, message);
        }

        [Conditional("TRACE")]
        public void Resume(int id, string message)
        {
            this.TraceEvent(TraceEventType.Resume, id, message);
        }

        [Conditional("TRACE")]
        public void Transfer(int id, string message)
        {
            this.TraceEvent(TraceEventType.Transfer, id, message);
        }

        [Conditional("TRACE")]
        public void TraceTransfer(Guid relatedActivityId, int id, string message)
        {
            // The related id goes to TraceSource.TraceTransfer, which links the current ambient
            // activity to it.
            this.traceSource.TraceTransfer(id, message, relatedActivityId);
        }

        private void TraceEvent(TraceEventType eventType, int id, string message)
        {
            this.traceSource.TraceEvent(eventType, id, message);
        }


        /// <summary>
        /// Formats each element with the given specifier and joins the results. For example, new
        /// byte[] { 0x0A, 0xFF } with the defaults gives "0A-FF".
        /// </summary>
        public static string Convert<T>(T[] array, string format = "X2", string seperator = "-")
        {
            // Wraps the specifier into a composite format item, so "X2" becomes "{0:X2}".
            format = "{0:" + format + "}";
            return string.Join(seperator, Array.ConvertAll<T, string>
(array, delegate(T item)
                {
                    return string.Format(format, item);
                }
));
        }
    }
}
