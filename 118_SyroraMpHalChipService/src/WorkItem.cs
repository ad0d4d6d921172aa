using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{

    /// <summary>
    /// Represent a single unit of work coming from a medium service in the context of a medium session(only one at the time is allowed).
    /// This is encapsulated as one unit of work as it can be a composite command where all commands should passed to the chip(with timing information included) and a summary result returned to the calling medium service, so it knows when the work is done and the result is ready.
    /// </summary>
    internal class WorkItem : IFormattable
    {
        private readonly TaskCompletionSource<ChipCommand[]> taskCompletionSource;

        internal WorkItem(
             string sessionId,
            string port,
            int sequentialNumber,
            CommandMode commandMode,
            ChipCommand[] commands)
        {
            this.SessionId = sessionId;
            this.Port = port;
            this.SequentialNumber = sequentialNumber;
            this.CommandMode = commandMode;
            this.Commands = commands;
            // Continuations run asynchronously, so completing the item never runs an awaiter's
            // code inline on the chip processing thread.
            this.taskCompletionSource = new TaskCompletionSource<ChipCommand[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        internal string SessionId { get; }

        internal string Port { get; }

        internal int SequentialNumber { get; }

        internal CommandMode CommandMode { get; }

        internal ChipCommand[] Commands { get; }

        internal bool IsCompleted => this.taskCompletionSource.Task.IsCompleted;

        internal bool IsCanceled => this.taskCompletionSource.Task.IsCanceled;

        /// <summary>
        /// Records a result to provide to the calling medium service once the work has been processed fully by the chip(or/and its associated hardware).
        /// </summary>
        /// <param name="resultingCommands">A commands that results from this processed work item.</param>
        internal void SetCompleted(ChipCommand[] resultingCommands)
        {
            // SetResult and SetException throw if the item is already finished, while SetCancel
            // uses TrySetCanceled and is a no-op once it is done.
            this.taskCompletionSource.SetResult(resultingCommands);
        }

        public void SetFault(Exception exception)
        {
            this.taskCompletionSource.SetException(exception);
        }

        public void SetCancel()
        {
            this.taskCompletionSource.TrySetCanceled();
        }

        /// <summary>
        /// This method is synonymous with awaiting the returned task , when the returned task has completed then the chip processing of the work item is done.
        /// </summary>
        /// <returns>An awaitable task that has a result value representing the result(pr. default single) for completing this work item. </returns>
        internal Task<ChipCommand[]> Complete()
        {
            return this.taskCompletionSource.Task;
        }

        public override string ToString()
        {
            return this.ToString(null, CultureInfo.InvariantCulture);
        }

        public string ToString(string? format, IFormatProvider? formatProvider)
        {
            // The string is interpolated before string.Format runs, so formatProvider only matters
            // if a field value contains braces; the format argument is ignored.
            return string.Format(formatProvider, $"[MediumSession: {this.SessionId} Port: {this.Port}, CommandMode {this.CommandMode} and SequentialNo {this.SequentialNumber}]");
        }
    }
}
