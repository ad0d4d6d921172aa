/*
 * Decides when a boot into programming mode has settled, then checks for programming mode. Polls
 * with no state wait on a timer started at construction. Once a state arrives, it is settled when
 * both firmware and programming protocol states are, or when a firmware timer, started on the
 * first unsettled poll, has expired.
 */
using System;
using System.Threading;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal sealed class BootToProgrammingModeEvaluation : IInstrumentStateEvaluation, IDisposable
    {
        private readonly CancellationTokenSource initialTimeoutCancellationTokenSource;
        private readonly int firmwareTimeout;
        private CancellationTokenSource firmwareTimeoutCancellationTokenSource;

        internal BootToProgrammingModeEvaluation(int initialTimeout = 500, int firmwareTimeout = 3000)
        {
            this.firmwareTimeout = firmwareTimeout;
            initialTimeoutCancellationTokenSource = new CancellationTokenSource(initialTimeout);
        }

        public bool StateSettled(IInstrumentState instrumentState)
        {
            // Because && binds tighter than ||, a settled state short-circuits the right side, so
            // the firmware timer is created only while something is unsettled.
            return InstrumentState.None == instrumentState ?
                   initialTimeoutCancellationTokenSource.IsCancellationRequested :
                   instrumentState.IsFirmwareStateSettled && instrumentState.IsProgrammingProtocolStateSettled ||
                   GetFirmwareTimeoutCancellationToken().IsCancellationRequested;
        }

        public bool VerifyState(IInstrumentState instrumentState)
        {
            return instrumentState.IsInProgrammingMode();
        }

        public void Dispose()
        {
            initialTimeoutCancellationTokenSource.Dispose();
            firmwareTimeoutCancellationTokenSource?.Dispose();
        }

        private CancellationTokenSource GetFirmwareTimeoutCancellationToken()
        {
            return firmwareTimeoutCancellationTokenSource ?? (firmwareTimeoutCancellationTokenSource = new CancellationTokenSource(firmwareTimeout));
        }
    }
}
