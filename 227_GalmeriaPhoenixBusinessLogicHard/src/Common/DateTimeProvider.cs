/*
 * Gives the current local and UTC time through IDateTimeProvider. Each property read returns a
 * fresh value from DateTime.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common
{
    [Export(typeof(IDateTimeProvider), IsSingleton = true)]
    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime Now => DateTime.Now;
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
