using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume
{
    /// <summary>
    /// Helpers that run operations only on activated instruments whose side is selected.
    /// </summary>
    public static class SessionStateExtensions
    {
        /// <summary>
        /// Executes the specified <paramref name="operation"/> on all hearing instruments in the <paramref name="sessionState"/>
        /// that are currently activated and match the selected sides.
        /// </summary>
        /// <param name="sessionState">The session state containing connecting hearing instruments.</param>
        /// <param name="operation">
        /// The operation to execute asynchronously on each matching hearing instrument publicKey and instance.
        /// </param>
        /// <param name="selectedSides">
        /// Indicates which side can be treated like target side for the operation.
        /// </param>
        /// <returns>
        /// A <see cref="Task{TResult}"/> that completes when all operations have finished executing.
        /// </returns>
        public static Task<T[]> ExecuteParallelOnSelectedOrUnknownActivatedAsync<T>(this ISessionState sessionState, Func<string, IHearingInstrument, Task<T>> operation, HiData<bool> selectedSides)
        {
            return sessionState.ExecuteParallelOnActivatedAsync(operation, i => IsSideSelected(i.Side, selectedSides));
        }

        /// <summary>
        /// An instrument with Side.All is targeted when either side is selected. Any other side
        /// value is never selected. With both sides false, no instrument matches and no operation
        /// runs.
        /// </summary>
        private static bool IsSideSelected(Side side, HiData<bool> selectedSides)
        {
            return side switch
            {
                Side.Left => selectedSides.Left,
                Side.Right => selectedSides.Right,
                Side.All => selectedSides.Left || selectedSides.Right,
                _ => false
            };
        }
    }
}
