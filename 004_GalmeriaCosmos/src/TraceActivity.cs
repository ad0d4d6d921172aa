/*
 * Marks a traced activity for the span of a using block. Construction makes a Guid the ambient
 * Trace.CorrelationManager.ActivityId and emits Start through a TraceService. Dispose emits Stop
 * and puts back the id that was ambient before. When an activity was already ambient, transfer
 * records link the old and new ids both ways, so nested activities unwind when disposed in reverse
 * order.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Galmeria.Cosmos
{
    public class TraceActivity : IDisposable
    {
        public TraceService Service { get; private set; }
        private string activityName;
        /// <summary>
        /// Ambient id captured in StartActivity and restored in StopActivity. Guid.Empty means none
        /// was set, which also suppresses both transfer records.
        /// </summary>
        private Guid oldActivityId;

        public TraceActivity(TraceService service, Guid activityId, string activityName)
        {
            this.Service = service;
            this.currentActivityId = activityId;
            this.activityName = activityName;

            this.StartActivity(Int32.MaxValue, this.activityName);
        }

        public TraceActivity(TraceService service, string activityName)
            : this(service, CreateGuid(), activityName)
        {
        }

        public TraceActivity(string serviceName, string activityName)
            : this(TraceService.Get(serviceName), activityName)
        {
        }

        public TraceActivity(string serviceName, Guid activityId, string activityName)
            : this(TraceService.Get(serviceName), activityId, activityName)
        {
        }

        private static Random rng = new Random();

        private Guid? currentActivityId;


        public void Dispose()
        {
            this.StopActivity(Int32.MaxValue, this.activityName);
        }


        [Conditional("TRACE")]
        public void StartActivity(int id, string message)
        {
            this.oldActivityId = Trace.CorrelationManager.ActivityId;
            Guid currentActivity = this.currentActivityId ?? CreateGuid();

            if (this.oldActivityId != Guid.Empty)
            {
                this.Service.TraceTransfer(currentActivity, id, "Transferring to new activity...");
            }

            Trace.CorrelationManager.ActivityId = currentActivity;
            this.Service.Start(id, message);
        }

        [Conditional("TRACE")]
        public void StopActivity(int id, string message)
        {
            if (this.oldActivityId != Guid.Empty)
            {
                this.Service.TraceTransfer(this.oldActivityId, id, "Transferring back to old activity...");
            }

            this.Service.Stop(id, message);
            // Stop is traced before the restore so it is still recorded under this activity's id.
            Trace.CorrelationManager.ActivityId = this.oldActivityId;
        }

        private static Guid CreateGuid()
        {
            byte[] buffer = new byte[8];
           
            rng.NextBytes(buffer);

            // The first four bytes come from Task.CurrentId, or 0 outside a task, and the last
            // eight are random, so ids from one task differ only in that random tail.
            return new Guid(Task.CurrentId ?? 0, 0, 0, buffer);
        }           
    }
}
