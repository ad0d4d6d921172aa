using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /// <summary>
    /// Used to enumerate Godzilla events for filtering. This is used to ensure that we'll only send Godzilla events that are
    /// compatible with the deployed definitions (we don't want to incentive platform updates everytime a Godzilla endpoint is
    /// updated...).
    /// If any required endpoint is updated, the corresponding models must get an updated version number and the whitelist in
    /// GodzillaEventListProvider must be kept in sync.
    /// </summary>
    public interface IListKnownGodzillaEvents
    {
        /// <summary>
        /// Each entry pairs an event type's full name with the only version accepted for upload.
        /// This matches EventName, which UsageLoggingEventBase sets to the type's FullName.
        /// </summary>
        IEnumerable<(string, Version)> GetWhitelistedEvents();
    }
}
