/*
 * Groups detect, connect and disconnect behind one contract. Each Execute method is paired with
 * CanExecute and IsAvailable queries, and the contract raises InstrumentConnectionStateChanged.
 * Connect has plain, detected-instrument and after-upgrade variants, each taking a fitting session
 * id; retry takes no arguments.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using System;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IDetectConnectCommandWrapper
    {
        event EventHandler<InstrumentConnectionStateChangedEventArgs> InstrumentConnectionStateChanged;

        void ExecuteConnect(string fittingSessionId);

        void ExecuteConnectToDetectedInstruments(string fittingSessionId);

        void ExecuteConnectAfterUpgrade(string fittingSessionId);

        void ExecuteRetry();

        bool CanExecuteConnect();

        bool IsConnectAvailable();

        void ExecuteDetect();

        bool CanExecuteDetect();

        bool IsDetectAvailable();

        void ExecuteDisconnect(string sessionId);

        bool CanExecuteDisconnect();

        bool IsDisconnectAvailable();
    }
}
