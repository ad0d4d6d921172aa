/*
 * Keeps the most recent trace messages in memory as a bounded queue and exposes them, along with
 * the trace file name and the log file paths. The queue is created on first use with the
 * configured line count. A count of zero or less leaves it null, so enqueued messages are dropped
 * and GetTraceLog returns null.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using Galmeria.Phoenix.Composition;
    using System.Collections.Concurrent;

    [Export(typeof(ITraceProvider), IsSingleton = true)]
    [Export(typeof(ILogFileProvider), IsSingleton = true)]
    public class TraceProvider : ITraceProvider, ILogFileProvider
    {
        TraceQueue<string> traceLog;

        readonly ITraceLogConfiguration traceLogConfiguration;

        /// <summary>
        /// When creation returns null, the property tries again on every access.
        /// </summary>
        TraceQueue<string> TraceLog => this.traceLog ?? (this.traceLog = this.CreateTraceLog<string>());

        [ImportingConstructor]
        public TraceProvider([Instance(IsOptional = true)] ITraceLogConfiguration traceLogConfiguration = null)
        {
            this.traceLogConfiguration = traceLogConfiguration ?? new TraceLogConfiguration();
        }

        public string[] GetTraceLog()
        {
            return this.TraceLog?.ToArray();
        }

        public string[] GetLogFilesPaths()
        {
            return LogSetup.GetLogFilesPaths();
        }

        public string GetTraceLogFileName()
        {
            return this.traceLogConfiguration?.TraceLogFilename;
        }

        public void Enqueue(string traceMessage)
        {
            this.TraceLog?.Enqueue(traceMessage);
        }

        TraceQueue<T> CreateTraceLog<T>()
        {
            var lineCount = this.traceLogConfiguration?.GetLineCount() ?? 0;
            if (lineCount <= 0)
            {
                return null;
            }
            return new TraceQueue<T>(lineCount);
        }
    }

    class TraceQueue<T> : ConcurrentQueue<T>
    {
        public int Size { get; }

        readonly object syncObject = new();
        public TraceQueue(int size)
        {
            this.Size = size;
        }

        /// <summary>
        /// The new modifier hides the base Enqueue, so the size limit applies only when the call is
        /// made through a TraceQueue reference.
        /// </summary>
        public new void Enqueue(T obj)
        {
            base.Enqueue(obj);
            lock (this.syncObject)
            {
                // After each add, the oldest items are removed until the count is within Size;
                // e.g. Size 3 with 4 items drops one.
                while (this.Count > this.Size)
                {
                    this.TryDequeue(out var _);
                }
            }
        }
    }
}
