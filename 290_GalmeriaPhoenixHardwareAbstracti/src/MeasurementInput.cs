/*
 * Holds the settings for one speechmap measurement as settable properties;
 * SelmeMexAccessor.Measure passes the whole object to MeasurementAction, and Duration may stay
 * null.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public class MeasurementInput
    {
        public IMode Mode { get; set; }
        public ISide Side { get; set; }
        public ITestNumber TestNumber { get; set; }
        public IStimulus Stimulus { get; set; }
        public ILevel Level { get; set; }
        public double? Duration { get; set; }
        public Sideable<LiveCurvesSet> LiveCurvesResolver { get; set; }
        public EqualizeSetup EqualizeSetup { get; set; }
    }
}
