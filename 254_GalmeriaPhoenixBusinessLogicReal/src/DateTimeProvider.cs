using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// Provides a mechanism to limit the usage of system calls across the Real Ear Engine.
    /// </summary>
    [Export(typeof(IDateTimeProvider), IsSingleton = true)]
    public class DateTimeProvider : IDateTimeProvider
    {
        /// <inheritdoc />
        public DateTime Now => DateTime.Now;
    }
}
