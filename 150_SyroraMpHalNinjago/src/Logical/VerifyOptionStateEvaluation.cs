/*
 * Decides when an instrument has settled for the checks selected by VerifyInstrumentOptions, then
 * verifies those checks. StateSettled walks the phases in order (firmware, programming protocol,
 * battery, application) and returns at the first unsettled one, using that phase's timer. Every
 * timer except the initial one is created on first use, so its wait counts from when that phase is
 * first reached. VerifyState then combines the selected checks, and Dispose releases whichever
 * timers exist.
 */
using System;
using System.Threading;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal sealed class VerifyOptionStateEvaluation : IInstrumentStateEvaluation, IDisposable
    {
        /// <summary>
        /// Default durations in milliseconds. They are static and not readonly, so each instance
        /// reads whatever values the fields hold when it creates each timer.
        /// </summary>
        private static int initialTimeout = 500;
        private static int firmwareTimeout = 8000;
        private static int applicationTimeout = 18000;
        private static int batteryTimeout = 2000;

        private readonly CancellationTokenSource initialTimeoutCancellationTokenSource;
        private readonly bool checkFirmwareReady;
        private readonly bool checkApplicationReady;
        private readonly bool checkBatteryLevel;
        private CancellationTokenSource firmwareTimeoutCancellationTokenSource;
        private CancellationTokenSource applicationTimeoutCancellationTokenSource;
        private CancellationTokenSource batteryTimeoutCancellationTokenSource;
        /// <summary>
        /// Replaces the static applicationTimeout when given; it is read only when the application
        /// timer is first created.
        /// </summary>
        private readonly int? applicationTimeoutOverride;

        internal VerifyOptionStateEvaluation(VerifyInstrumentOptions checkOptions = VerifyInstrumentOptions.All, int? applicationTimeout = null)
        {
            initialTimeoutCancellationTokenSource = new CancellationTokenSource(initialTimeout);
            applicationTimeoutOverride = applicationTimeout;
            // Each check is on when its flag bit is set in checkOptions.
            checkFirmwareReady = checkOptions.HasFlag(VerifyInstrumentOptions.FirmwareReady);
            checkApplicationReady = checkOptions.HasFlag(VerifyInstrumentOptions.ApplicationReady);
            checkBatteryLevel = checkOptions.HasFlag(VerifyInstrumentOptions.BatteryLevel);
        }

        public bool StateSettled(IInstrumentState instrumentState)
        {
            // This shortcut needs all four timers created and expired. A phase that is never
            // reached leaves its timer null, so with fewer checks selected the shortcut never
            // applies.
            if (initialTimeoutCancellationTokenSource.IsCancellationRequested &&
                (firmwareTimeoutCancellationTokenSource?.IsCancellationRequested ?? false) &&
                (applicationTimeoutCancellationTokenSource?.IsCancellationRequested ?? false) &&
                (batteryTimeoutCancellationTokenSource?.IsCancellationRequested ?? false))
            {
                return true;
            }

            if (InstrumentState.None == instrumentState)
            {
                return initialTimeoutCancellationTokenSource.IsCancellationRequested;
            }

            if (checkFirmwareReady)
            {
                if (!instrumentState.IsFirmwareStateSettled)
                {
                    return GetFirmwareTimeoutCancellationToken().IsCancellationRequested;
                }
            }

            if (checkApplicationReady || checkBatteryLevel)
            {
                if (!instrumentState.IsProgrammingProtocolStateSettled)
                {
                    // Protocol waits share the firmware timer, so time already spent waiting for
                    // firmware also counts against this wait.
                    return GetFirmwareTimeoutCancellationToken().IsCancellationRequested;
                }
            }


            if (checkBatteryLevel)
            {
                if (!instrumentState.IsBatteryLevelSettled)
                {
                    return GetBatteryTimeoutCancellationToken().IsCancellationRequested;
                }
            }

            // Reached only when every selected earlier phase has settled. Without the application
            // check the state counts as settled here, so with FirmwareReady alone a settled
            // firmware state returns true.
            return !checkApplicationReady || instrumentState.IsApplicationStateSettled || GetApplicationTimeoutCancellationToken().IsCancellationRequested;
        }

        public bool VerifyState(IInstrumentState instrumentState)
        {
            // Starts true, so verification passes when no check is selected; bool &= does not
            // short-circuit, so every selected check is still evaluated.
            bool result = true;
            if (checkFirmwareReady)
            {
                result &= instrumentState.IsFirmwareReady();
            }
            if (checkApplicationReady)
            {
                result &= instrumentState.IsApplicationReady();
            }
            if (checkBatteryLevel)
            {
                result &= instrumentState.IsBatteryLevelOk();
            }

            return result;
        }

        public void Dispose()
        {
            initialTimeoutCancellationTokenSource.Dispose();
            firmwareTimeoutCancellationTokenSource?.Dispose();
            applicationTimeoutCancellationTokenSource?.Dispose();
            batteryTimeoutCancellationTokenSource?.Dispose();
        }

        private CancellationTokenSource GetFirmwareTimeoutCancellationToken()
        {
            return firmwareTimeoutCancellationTokenSource ?? (firmwareTimeoutCancellationTokenSource = new CancellationTokenSource(firmwareTimeout));
        }

        /// <summary>
        /// A given override takes precedence over the static default; for example an override of
        /// 5000 gives a five-second wait from the first poll that reaches the application phase.
        /// </summary>
        private CancellationTokenSource GetApplicationTimeoutCancellationToken()
        {
            return applicationTimeoutCancellationTokenSource ?? (applicationTimeoutCancellationTokenSource = new CancellationTokenSource(applicationTimeoutOverride ?? applicationTimeout));
        }

        private CancellationTokenSource GetBatteryTimeoutCancellationToken()
        {
            return batteryTimeoutCancellationTokenSource ?? (batteryTimeoutCancellationTokenSource = new CancellationTokenSource(batteryTimeout));
        }
    }
}
