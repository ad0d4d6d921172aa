using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;

/// <summary>
/// A genral datetime provided that we can mock in unit tests
/// </summary>
public interface IDateTimeProvider
{
    /// <summary>
    /// Get the local date time
    /// </summary>
    DateTime Now { get; }

    /// <summary>
    /// The universal time
    /// </summary>
    DateTime UtcNow { get; }
}
