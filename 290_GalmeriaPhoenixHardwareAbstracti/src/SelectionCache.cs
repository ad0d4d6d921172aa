/*
 * Holds the current user selections as plain settable properties: mode, fitting target and
 * stimulus, RECD source and measured RECD. These are shared through the state context, and
 * ConnectedState needs Target and Stimulus set before a measurement can start.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class SelectionCache
    {
        // GENERIC
        public IMode Mode { get; set; }

        // FITTING
        public bool? ShowCalibratedSpeechOnly { get; set; }
        public ITarget Target { get; set; }
        public IStimulus Stimulus { get; set; }

        // RECD
        public RECDSource RECDSource { get; set; }
        public Sideable<RECD> MeasuredRECD { get; set; }
    }
}
