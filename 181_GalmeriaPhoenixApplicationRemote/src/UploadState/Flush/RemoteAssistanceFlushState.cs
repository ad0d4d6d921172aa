/*
 * Holds whether the instrument link counts as connected and, once it does, a left and right
 * per-side flush state. The private constructor starts out not connected with both sides Stopped.
 * Connected overwrites both sides, while SetConnectCompleted only flips the flag and keeps the
 * sides. RunActionForFlushState calls one of two callbacks, handing over the sides only when
 * connected.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState.Flush
{
    public sealed class RemoteAssistanceFlushState
    {
        private readonly Sideable<RemoteAssistanceSideFlushState> sides;
        private bool isConnected;

        private RemoteAssistanceFlushState()
        {
            isConnected = false;
            // Both sides get a Stopped value here, so sides is never null, even in the
            // not-connected state.
            sides = new Sideable<RemoteAssistanceSideFlushState> { Left = RemoteAssistanceSideFlushState.ConnectedSide(InstrumentFlushStatus.Stopped), Right = RemoteAssistanceSideFlushState.ConnectedSide(InstrumentFlushStatus.Stopped) };
        }

        public static RemoteAssistanceFlushState NotConnected()
        {
            return new RemoteAssistanceFlushState();
        }

        public static RemoteAssistanceFlushState Connected(RemoteAssistanceSideFlushState leftState, RemoteAssistanceSideFlushState rightState)
        {
            // The object initializer can set the private flag because it runs inside the class;
            // the Assign calls then replace the Stopped defaults set by the constructor.
            var hiState = new RemoteAssistanceFlushState { isConnected = true };

            hiState.sides.Assign(StrictSide.Left, leftState);
            hiState.sides.Assign(StrictSide.Right, rightState);

            return hiState;
        }

        /// <summary>
        /// Mutates this instance and returns it, so a caller that reassigns the result still holds
        /// the same object.
        /// </summary>
        public RemoteAssistanceFlushState SetConnectCompleted()
        {
            this.isConnected = true;
            return this;
        }

        public T RunActionForFlushState<T>(Func<T> runActionIfHiNotConnected, Func<Sideable<RemoteAssistanceSideFlushState>, T> runActionIfHIsConnected)
        {
            if (!this.isConnected)
            {
                return runActionIfHiNotConnected();
            }

            return runActionIfHIsConnected(this.sides);
        }

        public override string ToString()
        {
            if (!isConnected)
            {
                return "RemoteAssistanceNoConnectionFlushState - Not connected to HI.";
            }

            return $"RemoteAssistanceConnectedFlushState. Left: {this.sides.Left}. Right: {this.sides.Right}";
        }
    }
}
