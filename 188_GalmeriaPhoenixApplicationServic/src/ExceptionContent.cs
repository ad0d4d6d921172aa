/*
 * Captures an exception as serializable data: its full type name, its stack trace and,
 * recursively, its inner exceptions. The exception message is not copied.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [DataDictionary(Type = DataDictionaryPurpose.Data, DataSensitivity = Sensitivity.NoPII, Service = ServiceType.Godzilla)]
    public class ExceptionContent
    {
        [DataDictionary(ValidFrom = "20.2")]
        public string? ExceptionType { get; set; }

        [DataDictionary(ValidFrom = "20.2")]
        public string? ExceptionStackTrace { get; set; }

        [DataDictionary(ValidFrom = "20.2")]
        public ExceptionContent[]? InnerExceptions { get; set; }

        public static ExceptionContent Create(Exception e)
        {
            // The recursion never passes null, because a single inner exception is checked for
            // null before Create is called on it.
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }

            // An AggregateException is flattened first, so an aggregate holding an aggregate of
            // two exceptions yields a flat array of two entries. Any other exception yields a
            // one-element array or null. The stack trace is null for an exception that was never
            // thrown.
            ExceptionContent result = new()
            {
                ExceptionType = e.GetType().FullName,
                ExceptionStackTrace = e.StackTrace,
                InnerExceptions = e is AggregateException aggregateException
                    ? aggregateException.Flatten().InnerExceptions.Select(x => Create(x)).ToArray()
                    : e.InnerException == null
                        ? null
                        : new[] { Create(e.InnerException) }
            };

            return result;
        }
    }
}
