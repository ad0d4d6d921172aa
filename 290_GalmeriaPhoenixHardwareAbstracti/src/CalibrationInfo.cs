/*
 * Stores a calibrated flag per side, plus the measurement mode. The device counts as calibrated
 * only when every stored flag is true, which also holds when no side has been stored yet.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class CalibrationInfo
    {
        private readonly Dictionary<StrictSide, bool> isCalibrated = new Dictionary<StrictSide, bool>();

        public bool IsDeviceCalibrated => isCalibrated.Values.All(x => x);

        public MeasurementMode Mode { get; set; }

        public StrictSide[] UncalibratedSides => isCalibrated
            .Where(x => !x.Value).Select(x => x.Key)
            .ToArray();

        public bool this[StrictSide side]
        {
            // Reading a side that was never assigned throws KeyNotFoundException, because the
            // dictionary starts empty.
            get => isCalibrated[side];
            set => isCalibrated[side] = value;
        }
    }
}
