/*
 * Chains steps that each return a Continuable. Continue runs the next step only while the result
 * is Ok, so a.Continue(b).Continue(c) stops at the first non-Ok result and returns it. Finish
 * turns Ok into true and anything else into false.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System;

    public static class ContinuableExtensions
    {
        public static Continuable Continue(this Continuable result, Func<Continuable> nextAction)
        {
            if (result == Continuable.Ok)
            {
                result = nextAction();
            }

            return result;
        }

        public static bool Finish(this Continuable result)
        {
            var finished = false;
            if (result == Continuable.Ok)
            {
                finished = true;
            }

            return finished;
        }
    }
}
