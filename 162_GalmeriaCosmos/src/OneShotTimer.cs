/*
 * Timer that fires once after the given number of milliseconds, starting as soon as it is built,
 * and sets a public flag that callers can poll.
 */
using System.Timers;

namespace Galmeria.Cosmos
{
    public class OneShotTimer : Timer
    {
        public bool m_bElapsed;

        public OneShotTimer(int iPeriod) 
        {
            AutoReset = false;
            Interval = iPeriod;
            Enabled = true;

            Elapsed += new ElapsedEventHandler(OneShotTimer_Elapsed);
        }

        void OneShotTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_bElapsed = true;
        }
    }
}
