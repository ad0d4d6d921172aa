namespace GALMERIA.Security.Hmac.Core
{
    using System;
    using System.Globalization;
    using Contracts;

    public class TimeService : ITimeService
    {
        /// <summary>
        /// Unix seconds of the current UTC time shifted by <paramref name="offset"/>.
        /// </summary>
        public long GetTimestamp(TimeSpan offset)
        {
            return DateTimeOffset.UtcNow.Add(offset).ToUnixTimeSeconds();
        }

        /// <summary>
        /// The server's clock minus the local timestamp the request carried; null when either is
        /// missing or the timestamp is not Unix seconds.
        /// </summary>
        public TimeSpan? GetTimespan(string localTimestamp, DateTimeOffset? remoteDateTime)
        {
            if (!remoteDateTime.HasValue || !long.TryParse(localTimestamp, NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds))
            {
                return null;
            }

            return remoteDateTime.Value - DateTimeOffset.FromUnixTimeSeconds(seconds);
        }
    }
}
