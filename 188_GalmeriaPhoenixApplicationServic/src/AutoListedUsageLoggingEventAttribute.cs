/*
 * Empty marker attribute for classes; ApplicationPerformanceEvent carries it.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoListedUsageLoggingEventAttribute : Attribute
    { }
}
