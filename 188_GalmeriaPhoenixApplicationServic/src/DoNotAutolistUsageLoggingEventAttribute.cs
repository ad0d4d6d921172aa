/*
 * Empty marker attribute that can be placed only on classes.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DoNotAutolistUsageLoggingEventAttribute : Attribute
    { }
}
