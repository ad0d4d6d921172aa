/*
 * Brackets a wait inside a using block. Construction traces a Suspend event and Dispose traces a
 * Resume event, both with id 0 and the same message, through the named TraceService or the one an
 * activity uses.
 */
using System;
using System.Runtime.CompilerServices;

namespace Galmeria.Cosmos
{
    public class TraceWaiter : IDisposable
    {
        private TraceService service;
        private string message;

        public TraceWaiter(TraceService service, string message)
        {
            this.service = service;
            this.message = message;

            this.service.Suspend(0, message);
        }

        public TraceWaiter(string serviceName, string message)
            : this(TraceService.Get(serviceName), message)
        {
        }

        public TraceWaiter(TraceActivity activity, string message)
            : this(activity.Service, message)
        {
        }

        public void Dispose()
        {
            this.service.Resume(0, this.message);
        }
    }
}
