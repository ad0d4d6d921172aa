/*
 * Judges an IInstrumentState: whether its state has settled, and whether it verifies.
 */
using System;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal interface IInstrumentStateEvaluation: IDisposable
    {
        bool StateSettled(IInstrumentState instrumentState);
        bool VerifyState(IInstrumentState instrumentState);
    }
}
