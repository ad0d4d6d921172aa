using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Interface for the handling of incoming UTL PDU's
    /// </summary>
    /// <typeparam name="T">Type of incoming PDU</typeparam>
    public interface IUtlPduReceiver<T>
    {
        /// <summary>
        /// Should be called when a complete PDU is ready for processing
        /// </summary>
        /// <param name="data"></param>
        void PduReceived(T data);

        /// <summary>
        /// Should be called when an error occured
        /// </summary>
        /// <param name="exception"></param>
        void ErrorOccurred(Exception exception);
    }
}
