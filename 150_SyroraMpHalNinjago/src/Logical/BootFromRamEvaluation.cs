/*
 * Decides when a boot from RAM has settled, then checks for RAM boot mode. StateSettled is polled
 * with successive states and waits on up to three timers. The initial timer runs from
 * construction. The firmware timer starts on the first poll where firmware or protocol state is
 * unsettled, and the battery timer on the first poll after both have settled. Dispose releases
 * whichever timers exist.
 */
using System;
using System.Threading;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal sealed class BootFromRamEvaluation : IInstrumentStateEvaluation, IDisposable
    {
        private readonly int batteryTimeout;
        private readonly CancellationTokenSource initialTimeoutCancellationTokenSource;
        private readonly int firmwareTimeout;
        private CancellationTokenSource firmwareTimeoutCancellationTokenSource;
        private CancellationTokenSource batteryTimeoutCancellationTokenSource;

        internal BootFromRamEvaluation(int initialTimeout = 500, int firmwareTimeout = 3000, int batteryTimeout = 2000)
        {
            initialTimeoutCancellationTokenSource = new CancellationTokenSource(initialTimeout);
            this.batteryTimeout = batteryTimeout;
            this.firmwareTimeout = firmwareTimeout;
        }

        public bool StateSettled(IInstrumentState instrumentState)
        {
            // Shortcut that applies only once all three timers exist and have expired. A lazy
            // timer that is still null makes its term false, so this never fires before both later
            // phases have been reached.
            if (initialTimeoutCancellationTokenSource.IsCancellationRequested &&
                (firmwareTimeoutCancellationTokenSource?.IsCancellationRequested ?? false) &&
                (batteryTimeoutCancellationTokenSource?.IsCancellationRequested ?? false))
            {
                return true;
            }

            // With no state yet, polling stays unsettled until the initial timeout; with the 500
            // ms default, a poll at 200 ms returns false and one at 600 ms returns true.
            if (InstrumentState.None == instrumentState)
            {
                return initialTimeoutCancellationTokenSource.IsCancellationRequested;
            }

            if (instrumentState.IsFirmwareStateSettled && instrumentState.IsProgrammingProtocolStateSettled)
            {
                // The battery timer is created on the first poll that gets here, so with the 2000
                // ms default the state counts as settled at most two seconds later even if the
                // level never settles.
                return instrumentState.IsBatteryLevelSettled || GetBatteryTimeoutCancellationToken().IsCancellationRequested;
            }

            return GetFirmwareTimeoutCancellationToken().IsCancellationRequested;
        }

        public bool VerifyState(IInstrumentState instrumentState)
        {
            return instrumentState.IsInRamBootMode();
        }

        public void Dispose()
        {
            initialTimeoutCancellationTokenSource.Dispose();
            firmwareTimeoutCancellationTokenSource?.Dispose();
            batteryTimeoutCancellationTokenSource?.Dispose();
        }

        private CancellationTokenSource GetFirmwareTimeoutCancellationToken()
        {
            return firmwareTimeoutCancellationTokenSource ?? (firmwareTimeoutCancellationTokenSource = new CancellationTokenSource(firmwareTimeout));
        }

        private CancellationTokenSource GetBatteryTimeoutCancellationToken()
        {
            return batteryTimeoutCancellationTokenSource ?? (batteryTimeoutCancellationTokenSource = new CancellationTokenSource(batteryTimeout));
        }
    }
}
