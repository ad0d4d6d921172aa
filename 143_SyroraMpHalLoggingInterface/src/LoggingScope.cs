/*
 * Carries the context attached to log entries: a process-wide TraceId, an optional remote trace
 * id, a trigger, and a session id and/or port. Each public constructor draws a new TraceId from a
 * shared counter and builds the key/value view that enumeration exposes; Copy keeps the same
 * TraceId through a private constructor. Equality, hashing and the == operators compare the five
 * properties, not the dictionary, and ToString gives the bracketed form used in log text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Syrora.MpHal.LoggingInterface
{
    public class LoggingScope : IEnumerable<KeyValuePair<string, string>>, IEquatable<LoggingScope>
    {
        /// <summary>
        /// Shared by all instances and bumped with Interlocked.Increment, so concurrent
        /// constructors still get distinct ids; the first id is 1, and after int.MaxValue it wraps
        /// to int.MinValue.
        /// </summary>
        private static int traceIdSeed;

        private readonly IReadOnlyDictionary<string, string> internalDictionary;

        public int TraceId { get; }

        public int RemoteTraceId { get; }

        public string Trigger { get; }

        public string SessionId { get; }

        public string Port { get; }

        public LoggingScope(string trigger, (string SessionId, string Port) sessionAndPort)
        {
            TraceId = Interlocked.Increment(ref traceIdSeed);
            Trigger = trigger;
            Port = sessionAndPort.Port;
            SessionId = sessionAndPort.SessionId;
            internalDictionary = new Dictionary<string, string>()
            {
                { "TraceId", TraceId.ToString() },
                { "Trigger", Trigger },
                { "Port", Port },
                { "SessionId", SessionId },
            };
        }

        public LoggingScope(string trigger, string port = null)
        {
            TraceId = Interlocked.Increment(ref traceIdSeed);
            Trigger = trigger;
            Port = port;
            // Keys are added even for null values, so new LoggingScope("Start") still enumerates a
            // Port entry whose value is null.
            internalDictionary = new Dictionary<string, string>()
            {
                { "TraceId", TraceId.ToString() },
                { "Trigger", Trigger },
                { "Port", Port },
            };
        }

        /// <summary>
        /// Taking SessionIdWrapper rather than a string keeps this overload apart from the
        /// (trigger, port) one; a null wrapper throws at sessionId.Id.
        /// </summary>
        public LoggingScope(string trigger, SessionIdWrapper sessionId)
        {
            TraceId = Interlocked.Increment(ref traceIdSeed);
            Trigger = trigger;
            SessionId = sessionId.Id;
            internalDictionary = new Dictionary<string, string>()
            {
                { "TraceId", TraceId.ToString() },
                { "Trigger", Trigger },
                { "SessionId", SessionId },
            };
        }

        /// <summary>
        /// Scope used when the logger is responsible for a physical port
        /// </summary>
        /// <param name="remoteTraceId">Id of a remote trace.</param>
        /// <param name="trigger">Human-readable explanation of what caused this action to occur. E.g.: StartButton</param>
        /// <param name="port">Serial port of the device doing the logging</param>
        public LoggingScope(int remoteTraceId, string trigger, string port)
        {
            TraceId = Interlocked.Increment(ref traceIdSeed);
            RemoteTraceId = remoteTraceId;
            Trigger = trigger;
            Port = port;
            internalDictionary = new Dictionary<string, string>()
            {
                { "TraceId", TraceId.ToString() },
                { "RemoteTraceId", RemoteTraceId.ToString() },
                { "Trigger", Trigger },
                { "Port", Port },
            };
        }

        /// <summary>
        /// Used only by Copy, so it takes the TraceId as given and leaves the shared counter
        /// untouched.
        /// </summary>
        private LoggingScope(int traceId, int remoteTraceId, string trigger, string sessionId, string port)
        {
            TraceId = traceId;
            RemoteTraceId = remoteTraceId;
            Trigger = trigger;
            SessionId = sessionId;
            Port = port;

            // Unlike the public constructors, this one adds RemoteTraceId only when positive and
            // SessionId or Port only when non-empty, so a copy of new LoggingScope("Start")
            // enumerates just TraceId and Trigger while still comparing equal to it.
            var dictionary = new Dictionary<string, string>()
            {
                { "TraceId", TraceId.ToString() },
                { "Trigger", Trigger },
            };
            if (RemoteTraceId > 0)
            {
                dictionary["RemoteTraceId"] = RemoteTraceId.ToString();
            }

            if (!string.IsNullOrEmpty(SessionId))
            {
                dictionary["SessionId"] = SessionId;
            }

            if (!string.IsNullOrEmpty(Port))
            {
                dictionary["Port"] = Port;
            }

            internalDictionary = dictionary;
        }

        /// <summary>
        /// Example: SessionId "S1", Port "COM3", TraceId 7, RemoteTraceId 0 and Trigger
        /// "StartButton" give "[SessionId=S1, Port=COM3, TraceId=7, Trigger=StartButton] "; a
        /// RemoteTraceId of 12 turns the id part into "&lt;12, 7&gt;". The result always ends with
        /// a space.
        /// </summary>
        public override string ToString()
        {
            var result = "[";
            if (!string.IsNullOrEmpty(SessionId))
            {
                result += $"SessionId={SessionId}, ";
            }

            if (!string.IsNullOrEmpty(Port))
            {
                result += $"Port={Port}, ";
            }

            var traceIdString = RemoteTraceId == 0 ? TraceId.ToString() : $"<{RemoteTraceId}, {TraceId}>";
            result += $"TraceId={traceIdString}, Trigger={Trigger}] ";
            return result;
        }

        /// <summary>
        /// Copies this LoggingScope instance.
        /// It will be a deep copy, not only a reference copy.
        /// </summary>
        /// <returns>A fresh LoggingScope instance with the same properties and TraceId value.</returns>
        public LoggingScope Copy()
        {
            return new LoggingScope(TraceId, RemoteTraceId, Trigger, SessionId, Port);
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return internalDictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)internalDictionary).GetEnumerator();
        }

        /// <summary>
        /// Compares the five properties with ordinal string equality and ignores the runtime type;
        /// other == null goes through the operator below, which reaches object.Equals and returns
        /// without recursing back here.
        /// </summary>
        public bool Equals(LoggingScope other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return TraceId == other.TraceId
                && RemoteTraceId == other.RemoteTraceId
                && Trigger == other.Trigger
                && SessionId == other.SessionId
                && Port == other.Port;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Through this override a subclass instance never equals a base instance, even with
            // identical properties.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LoggingScope)obj);
        }

        /// <summary>
        /// Mixes the same five properties that Equals compares, so equal scopes hash alike;
        /// unchecked lets the multiplications wrap instead of throwing in checked builds.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 397 ^ TraceId;
                hashCode = (hashCode * 397) ^ RemoteTraceId;
                hashCode = (hashCode * 397) ^ (Trigger != null ? Trigger.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (SessionId != null ? SessionId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Port != null ? Port.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Resolves to the static object.Equals, which returns true for two nulls, false for one
        /// null, and otherwise calls the virtual Equals(object).
        /// </summary>
        public static bool operator ==(LoggingScope left, LoggingScope right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LoggingScope left, LoggingScope right)
        {
            return !Equals(left, right);
        }
    }
}
