namespace GALMERIA.Security.Hmac.Core.Contracts
{
    using System;

    /// <summary>
    /// The clock used for request timestamps (Unix seconds) and for the offset to a server's clock.
    /// </summary>
    public interface ITimeService
    {
        long GetTimestamp(TimeSpan offset);

        TimeSpan? GetTimespan(string localTimestamp, DateTimeOffset? remoteDateTime);
    }
}
