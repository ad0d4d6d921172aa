/*
 * Shared helpers for the detect-connect code. They provide a thread-safe crash flag, logging of
 * outgoing calls, instrument type comparison, mapping of ports to sides, and a process start
 * timestamp. Ports map to sides through TryConvert, which GetDetectedInstruments and Convert both
 * build on.
 */
using System;
using System.IO;
using System.Threading;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    internal static class Utils
    {
        /// <summary>
        /// Stored as an int (1 or 0) so Interlocked can read and write it atomically.
        /// </summary>
        private static int halCrashed;
        public static bool HalCrashed
        {
            // CompareExchange with 1 and 1 never changes the value, so this is an atomic read.
            get => Interlocked.CompareExchange(ref halCrashed, 1, 1) == 1;
            set => Interlocked.Exchange(ref halCrashed, value ? 1 : 0);
        }

        /// <summary>
        /// Returns the method name so the call can wrap a name inline while logging it.
        /// </summary>
        public static string LogCall(this ILoggable logger, string methodName, string sessionId)
        {
            logger.Log().Info("HAL call: -> {0}(sessionId: '{1}')", methodName, sessionId);
            return methodName;
        }

        public static string LogCall(this ILoggable logger, string methodName, string sessionId, string port)
        {
            logger.Log().Info("HAL call: -> {0}(sessionId: '{1}', port: '{2}')", methodName, sessionId, port);
            return methodName;
        }

        public static string LogCall(this ILoggable logger, string methodName, string sessionId, string port, string payload)
        {
            logger.Log().Info("HAL call: -> {0}(sessionId: '{1}', port: '{2}', payload: '{3}')", methodName, sessionId, port, payload);
            return methodName;
        }

        /// <summary>
        /// Determines whether the specified keys are of the same type of instrument.
        /// </summary>
        /// <param name="key1">The first instrument key.</param>
        /// <param name="key2">The second instrument key.</param>
        /// <returns>true if they're the same type of instrument.</returns>
        public static bool SameInstrumentType(HipcConfiguration key1, HipcConfiguration key2)
        {
            // Two missing keys count as the same type, but a single missing key does not.
            if (key1 == null && key2 == null)
            {
                return true;
            }

            if (key1 == null)
            {
                return false;
            }

            if ((key2 == null) == true)
            {
                return false;
            }

            // The release package is ignored, so keys that differ only by release package still
            // match.
            return key1.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(key2, ReleasePackageCheckPolicy.IgnoreReleasePackage);
        }

        /// <summary>
        /// Builds a per-side collection from the connection's detected instruments. It keeps only
        /// PhoenixCompleteInstrument entries whose port resolves to a side. A null connection or
        /// instrument list yields an empty result.
        /// </summary>
        internal static Sideable<PhoenixCompleteInstrument> GetDetectedInstruments(MediumConnectionSession mediumConnection)
        {
            var result = new Sideable<PhoenixCompleteInstrument>();

            if (mediumConnection?.DetectedInstruments == null)
                return result;

            foreach (var instrument in mediumConnection.DetectedInstruments)
            {
                if (instrument is PhoenixCompleteInstrument phoenixInstrument)
                {
                    var side = TryConvert(mediumConnection, phoenixInstrument.Port);
                    if (side != null)
                    {
                        result.Assign(side.Value, phoenixInstrument);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Strict form of TryConvert that throws when the port matches no side.
        /// </summary>
        internal static StrictSide Convert(MediumConnectionSession mediumConnection, string port)
        {
            var side = TryConvert(mediumConnection, port);
            if (side != null)
                return side.Value;

            throw new InvalidDataException($"Invalid port value {port}");
        }

        /// <summary>
        /// Captured once, when the class is first initialized, in local time.
        /// </summary>
        internal static DateTime StartTime = DateTime.Now;

        /// <summary>
        /// "0" maps to Left and "1" maps to Right without using the connection. Any other port is
        /// matched against each side's CommunicationPort. For example, a port equal to the right
        /// side's CommunicationPort returns Right. No match returns null.
        /// </summary>
        internal static StrictSide? TryConvert(MediumConnectionSession mediumConnection, string port)
        {
            switch (port)
            {
                case "0":
                    return StrictSide.Left;
                case "1":
                    return StrictSide.Right;

                default:
                    {
                        foreach (var side in mediumConnection.ConnectionState.StrictSides())
                        {
                            var connectionState = mediumConnection.ConnectionState.Value(side);
                            if (port.Equals(connectionState.CommunicationPort))
                            {
                                return side;
                            }
                        }
                        break;
                    }
            }
            return null;
        }
    }
}
