/*
 * Exposes the system clock's current UTC and local time behind IDateTimeProvider, registered as
 * that interface's export.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    [Export(typeof(IDateTimeProvider))]
    internal class DateTimeProvider : IDateTimeProvider
    {
        public DateTime UtcNow => DateTime.UtcNow;
        public DateTime Now => DateTime.Now;
    }
}
