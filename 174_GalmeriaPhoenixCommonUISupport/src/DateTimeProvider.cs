/*
 * Reads the local system clock: GetToday gives today's date at midnight, GetNow the current local
 * time.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IDateTimeProvider), IsSingleton = true)]
    internal class DateTimeProvider : IDateTimeProvider
    {
        public DateTime GetToday() => DateTime.Today;

        public DateTime GetNow() => DateTime.Now;
    }
}
