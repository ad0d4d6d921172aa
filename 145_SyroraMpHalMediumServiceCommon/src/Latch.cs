/*
 * Guards a section with a busy-wait lock held in one int, where 0 means free and 1 means taken.
 * Exit does not check which thread entered, so any thread may call it.
 */
using System.Threading;

namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// Latch is a spin lock.
    /// </summary>
    internal sealed class Latch
    {
        private int lockObject = 0;

        internal void Enter()
        {
            bool lockTaken = false;
            SpinWait sw = new();
            while (!lockTaken)
            {
                // Not reentrant: a second Enter before Exit keeps spinning until another caller
                // exits.
                if (Interlocked.CompareExchange(ref lockObject, value: 1, comparand: 0) == 0)
                {
                    lockTaken = true;
                    return;
                }

                sw.SpinOnce();
            }
        }

        internal void Exit()
        {
            Interlocked.Exchange(ref lockObject, value: 0);
        }
    }
}
