/*
 * The outcome of SaveActivityLog: a status and the caught exception, if any.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;

    public class ExportActivityLoggingResult
    {
        public ExportActivityLoggingStatus Status { get; set; }

        public Exception Exception { get; set; }
    }
}
