/*
 * Provides shared helpers for the HAL wrappers. These are a process-wide crash flag read and
 * written atomically, `LogCall` overloads that log a HAL call and return the method name for
 * reuse, and a null-aware instrument-type comparison. It also maps port strings to sides and
 * collects detected instruments per side. Further helpers cover a generation check and translation
 * of output units and program slots into HAL values. `StartTime` is fixed once, when the class is
 * initialized.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class Utils
    {
        /// <summary>
        /// Holds 0 or 1 as an int, because `Interlocked` operates on ints, not bools.
        /// </summary>
        private static int halCrashed;

        public static bool HalCrashed
        {
            // `CompareExchange` with 1 as both value and comparand writes nothing new: it stores 1
            // only where 1 already is. It thus serves as an atomic read of the current value.
            get => Interlocked.CompareExchange(ref halCrashed, 1, 1) == 1;
            // Atomically stores 1 for true and 0 for false.
            set => Interlocked.Exchange(ref halCrashed, value ? 1 : 0);
        }

        public static string LogCall(this ILoggable logger, string methodName, string sessionId)
        {
            logger.Log()
                .Info("HAL call: -> {0}(sessionId: '{1}')", methodName, sessionId);
            // Returning the name lets callers log and capture the label in one statement, as in
            // `var methodName = this.LogCall(...)`.
            return methodName;
        }

        public static string LogCall(this ILoggable logger, string methodName, string sessionId, string port)
        {
            logger.Log()
                .Info("HAL call: -> {0}(sessionId: '{1}', port: '{2}')", methodName, sessionId, port);
            return methodName;
        }

        public static string LogCall(this ILoggable logger, string methodName, string sessionId, string port, string payload)
        {
            logger.Log()
                .Info("HAL call: -> {0}(sessionId: '{1}', port: '{2}', payload: '{3}')", methodName, sessionId, port, payload);
            return methodName;
        }

        /// <summary>
        /// Determines whether two keys are from the same hearing instrument type. However, until 899 we don't know the speaker size. We assume it is the same.
        /// </summary>
        /// <param name="key1">The first key.</param>
        /// <param name="key2">The second key.</param>
        /// <returns>
        ///   <c>true</c> if the keys are compatible; otherwise, <c>false</c>.
        /// </returns>
        public static bool SameInstrumentType(HipcConfiguration? key1, HipcConfiguration? key2)
        {
            // Two nulls count as the same type, while exactly one null counts as different.
            if (key1 == null && key2 == null)
            {
                return true;
            }

            if (key1 == null)
            {
                return false;
            }

            if (key2 == null)
            {
                return false;
            }

            return key1.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(key2);
        }

        #pragma warning disable MA0051
        internal static Sideable<string> GetSerials(MediumConnectionSession mediumConnection)
        {
            // Each side's detected instrument is projected to its serial number, keeping the
            // per-side layout of `GetDetectedInstruments`.
            return GetDetectedInstruments(mediumConnection).Select(x => x.Serial);
        }

        internal static Sideable<PhoenixCompleteInstrument> GetDetectedInstruments(MediumConnectionSession mediumConnection)
        {
            var detectedInstrumentInfos = new Sideable<PhoenixCompleteInstrument>();
            // A null session or a null instrument list yields an empty `Sideable` rather than an
            // exception.
            if (mediumConnection?.DetectedInstruments == null)
            {
                return detectedInstrumentInfos;
            }

            foreach (var detectedInstrument in mediumConnection.DetectedInstruments)
            {
                // Entries of any other instrument type are skipped silently.
                if (detectedInstrument is not PhoenixCompleteInstrument phoenixCompleteInstrument)
                {
                    continue;
                }

                // Instruments whose port does not resolve to a side are dropped. Those that
                // resolve are assigned in enumeration order.
                var side = TryConvert(mediumConnection, phoenixCompleteInstrument.Port);
                if (side.HasValue)
                {
                    detectedInstrumentInfos.Assign(side.Value, phoenixCompleteInstrument);
                }
            }

            return detectedInstrumentInfos;
        }

        /// <summary>
        /// Unlike `TryConvert`, this throws when no side matches. For example, port "7" with no
        /// connection state using "7" raises `InvalidDataException`.
        /// </summary>
        internal static StrictSide Convert(MediumConnectionSession mediumConnection, string port)
        {
            var convertedPort = TryConvert(mediumConnection, port);
            if (convertedPort.HasValue)
            {
                return convertedPort.Value;
            }

            throw new InvalidDataException(FormattableString.Invariant($"Invalid port value {port}"));
        }

        internal static StrictSide? TryConvert(MediumConnectionSession mediumConnection, string port)
        {
            // The port strings "0" and "1" map straight to Left and Right without consulting the
            // session.
            switch (port)
            {
                case "0":
                    return StrictSide.Left;

                case "1":
                    return StrictSide.Right;

                default:
                {
                    // Fallback if HAL decides to change the naming of the ports.
                    foreach (var side in mediumConnection.ConnectionState.StrictSides())
                    {
                        var state = mediumConnection.ConnectionState.Value(side);
                        // Each strict side's `CommunicationPort` is compared with the port, and
                        // the first match wins. If none matches, the loop ends and the method
                        // returns null.
                        if (port.Equals(state.CommunicationPort))
                        {
                            return side;
                        }
                    }

                    break;
                }
            }

            return null;
        }

        internal static bool IsGenerationOrLater(IQueryHipcModel queryHipcModel, HipcConfiguration? hipcConfiguration, Version compareToVersion)
        {
            if (hipcConfiguration is null)
            {
                return false;
            }

            // Missing version information counts as generation 1.0. For example, comparing against
            // 2.0 with no information gives false, while a reported 2.1 gives true.
            return (queryHipcModel.GetVersionInformation(hipcConfiguration.ToHearingDeviceConfiguration())?.Generation ?? new Version(1, 0)) >= compareToVersion;
        }

        public static AcousticalUnit ToAcousticalUnit(this BusinessLogic.DeviceSimulation.OutputSignalUnit outputSignalUnit)
        {
            // Only `Dbspl` and `DbVs` have a mapping; any other unit throws
            // `NotImplementedException`.
            return outputSignalUnit switch
            {
                BusinessLogic.DeviceSimulation.OutputSignalUnit.Dbspl => AcousticalUnit.Dbspl,
                BusinessLogic.DeviceSimulation.OutputSignalUnit.DbVs => AcousticalUnit.Dbvs,
                _ => throw new NotImplementedException($"Unsupported OutputSignalUnit: {outputSignalUnit}"),
            };
        }

        /// <summary>
        /// Technical modes A, B and N map to fixed HAL program names; any other mode throws
        /// `ArgumentOutOfRangeException`.
        /// </summary>
        internal static string ToHalProgram(TechnicalMode program) =>
            program switch
            {
                TechnicalMode.A => "TechnicalA0P1",
                TechnicalMode.B => "TechnicalB0P1",
                TechnicalMode.N => "TechnicalN0P1",
                _ => throw new ArgumentOutOfRangeException(nameof(program)),
            };

        /// <summary>
        /// UserDefined1 (the active program) maps to whatever program is currently active, while slots
        /// 2 to 5 (P1 to P4) map to User1 to User4, one position lower; program A is the first program.
        /// </summary>
        internal static string ToHalProgram(this ProgramSlot program, FittingControlState fittingControlState)
        {
            // Several aliases share one target: `UserDefined2`, `P1`, `A` and `SlotA` all yield
            // `User1`. `ActiveProgram` behaves like `UserDefined1` and is read from
            // `fittingControlState` at call time.
            var programId = program switch
            {
                ProgramSlot.UserDefined1 or ProgramSlot.ActiveProgram => fittingControlState.ActiveProgram,
                ProgramSlot.UserDefined2 or ProgramSlot.P1 or ProgramSlot.A or ProgramSlot.SlotA => ProgramId.User1,
                ProgramSlot.UserDefined3 or ProgramSlot.P2 => ProgramId.User2,
                ProgramSlot.UserDefined4 or ProgramSlot.P3 => ProgramId.User3,
                ProgramSlot.UserDefined5 or ProgramSlot.P4 => ProgramId.User4,
                _ => throw new ArgumentOutOfRangeException(nameof(program)),
            };

            // The resolved `ProgramId` is turned into the HAL program name through
            // `ToProgramName`.
            return programId.ToProgramName();
        }
        #pragma warning restore MA0051

        /// <summary>
        /// Local time, captured once when the class is initialized and not updated afterwards.
        /// </summary>
        internal static DateTime StartTime = DateTime.Now;
    }
}
