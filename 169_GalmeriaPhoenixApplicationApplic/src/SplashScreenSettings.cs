/*
 * Holds splash screen progress timestamps; the constructor turns a null list into an empty one, so
 * TimeStamps is never null.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class SplashScreenSettings
    {

        public SplashScreenSettings(List<double> timeStamps)
        {
            this.TimeStamps = timeStamps ?? new List<double>();
        }

        public List<double> TimeStamps { get; }
    }
}
