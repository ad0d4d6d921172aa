/*
 * A connected client: read-only client data plus accessors for its active fitting session,
 * instrument logging and in-situ RECD history, released through IDisposable.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IClient : IDisposable
    {
        IClientDataReadOnly ClientData { get; }

        IFittingSession GetActiveFittingSession();
        IInstrumentLogging GetInstrumentLogging();
        IInSituRECDMeasurementHistory GetInSituRECDMeasurementHistory();
    }
}
