using System;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Holds all needed information about control event.
    /// </summary>
    public class ReceiveControlAsyncEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiveControlAsyncEventArgs"/> class.
        /// </summary>
        /// <param name="reInitialize">
        /// True if the peer process is new and operationType is ReInitialize, otherwise false.
        /// </param>
        internal ReceiveControlAsyncEventArgs(bool reInitialize)
        {
            // When set, the end user session cleans its inner normal session state.
            this.ReInitialize = reInitialize;
        }

        /// <summary>
        /// Gets a value indicating whether the peer process is new and operationType is ReInitialize, otherwise false.
        /// </summary>
        internal bool ReInitialize { get; }
    }
}
