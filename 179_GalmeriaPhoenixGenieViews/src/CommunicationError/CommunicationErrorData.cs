/*
 * Holds what a communication-error display needs: the error, the instrument side it concerns, and
 * the retry and close callbacks. The first constructor takes these values as given. The second
 * derives the error and side from per-side connection info by picking a side whose connection is
 * lost. It also records whether both instruments are currently lost. It then clears an AGC error
 * when the current state shows one side lost while the other is still connected.
 */
using System;

using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews.CommunicationError
{
    public class CommunicationErrorData
    {
        public CommunicationErrorData(CommunicationErrorInfo errorInfo, Action retryAction, Action closeAction, StrictSide? side = null)
        {
            this.ErrorInfo = errorInfo;
            this.Side = side;
            this.RetryAction = retryAction;
            this.CloseAction = closeAction;
        }

        public CommunicationErrorData(
            Sideable<ConnectInfo> connectInfo,
            Action retryAction,
            Action closeAction,
            Sideable<ConnectInfo> currentConnectInfo)
        {
            // True only when the current state is non-null, holds both sides and every side
            // reports ConnectionLost; a null current state gives false.
            this.BothInstrumentsHaveConnectionLost = currentConnectInfo != null
                                                     && currentConnectInfo.HasBoth()
                                                     && currentConnectInfo.All(
                                                         x => x.ConnectionStatus == InstrumentConnectionStatus.ConnectionLost);

            // The first lost side that carries an ErrorInfo wins and ends the loop; lost sides
            // without one are still recorded, so if no lost side has an error, the last lost side
            // is kept with a null error (left lost without error, right lost with error: right is
            // taken); with no lost side both stay null.
            foreach (var side in connectInfo.StrictSides())
            {
                var connectInfoForThisSide = connectInfo.Value(side);
                if (connectInfoForThisSide.ConnectionStatus != InstrumentConnectionStatus.ConnectionLost)
                {
                    continue;
                }

                this.ErrorInfo = connectInfoForThisSide.ErrorInfo;
                this.Side = side;
                if (connectInfoForThisSide.ErrorInfo != null)
                {
                    break;
                }
            }

            // An AGC error is dropped when one instrument is still connected while the other is
            // lost. A null current state keeps the error.
            if (this.ErrorInfo != null && this.ErrorInfo.ErrorCode == CommunicationErrorCode.AGCDetected
                && currentConnectInfo != null
                && currentConnectInfo.Any(x => x.ConnectionStatus == InstrumentConnectionStatus.ConnectionLost)
                && currentConnectInfo.Any(y => y.ConnectionStatus == InstrumentConnectionStatus.Connected))
            {
                // Only the error is cleared; Side keeps the lost side found above.
                this.ErrorInfo = null;
            }

            this.RetryAction = retryAction;
            this.CloseAction = closeAction;
        }

        public CommunicationErrorInfo ErrorInfo { get; }
        public StrictSide? Side { get; }
        public Action RetryAction { get; }
        public Action CloseAction { get; }
        /// <summary>
        /// Unlike the other properties this one has a setter, so callers can change it after
        /// construction.
        /// </summary>
        public bool BothInstrumentsHaveConnectionLost { get; set; }
    }
}
