/*
 * Builds a multi-line text dump of an exception for logging: its type, message, an optional stack
 * trace, and then its inner exceptions, recursively. An AggregateException gets a summary of all
 * its inner exception types followed by a full dump of each, while any other exception dumps only
 * its single InnerException chain. Each nested level raises the indentation argument by 4 and
 * passes printStackTrace on unchanged.
 */
using System;
using System.Net.Http;
using System.Text;

namespace Syrora.MpConfig.Core
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Goes through an exception to find all the inner exceptions and properly format them for logging
        /// and debugging.
        /// </summary>
        public static string GetDetailedException(this Exception exception, int indentation = 0, bool printStackTrace = true)
        {
            var str = new StringBuilder();
            str.Append($"Logging exception info for {exception.GetType()}:".PadLeft(indentation));

            str.Append(("\nMessage: " + exception.Message).PadLeft(indentation));
            if(printStackTrace)
            {
                str.Append(("\nStackTrace: " + exception.StackTrace).PadLeft(indentation));
            }

            if(exception is HttpRequestException httpException)
            {
                str.Append($"\nHttpRequestException.Data: {httpException.Data}".PadLeft(indentation));
            }

            if(exception is AggregateException aggregate)
            {
                var aggregateList = aggregate.InnerExceptions;

                str.Append($"\nAggregateException - number of exceptions: {aggregateList.Count}".PadLeft(indentation));
                str.Append("\n".PadLeft(indentation));

                // This first pass lists only the type of each inner exception, so the count and
                // kinds show before the long dumps that follow.
                for(var e = 0; e < aggregateList.Count; e++)
                {
                    str.Append($"\nAggregateException - inner exception #{e}: {aggregateList[e].GetType()}".PadLeft(indentation));
                }
                for(var e = 0; e < aggregateList.Count; e++)
                {
                    str.Append("\n".PadLeft(indentation));
                    str.Append($"\nAggregateException - inner exception #{e} - detailed dump:".PadLeft(indentation));
                    str.Append("\n----------------------".PadLeft(indentation));
                    // Recursion ends at exceptions with no inner exception; a nested
                    // AggregateException is handled by this same branch.
                    str.Append($"\n{aggregateList[e].GetDetailedException(indentation + 4, printStackTrace)}");
                }
            }
            else if(exception.InnerException != null)
            {
                // Because this is an else branch, an AggregateException's InnerException, which is
                // also one of its InnerExceptions, is not dumped a second time.
                str.Append("\nInner exception dump:".PadLeft(indentation));
                str.Append($"\n{exception.InnerException.GetDetailedException(indentation + 4, printStackTrace)}");
            }

            return str.ToString();
        }

    }
}
