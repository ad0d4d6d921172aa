using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Contains the initialization parameters for a subtask and the subtask providers.
    /// </summary>
    public class MeasurementContext
    {
        /// <summary>
        /// Gets or sets the array of sides.
        /// </summary>
        public StrictSide[] Sides { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the measurement is a Verification measurement.
        /// </summary>
        public bool IsVerificationMeasurement { get; set; }

        /// <summary>
        /// Gets or sets the list of earlier measurements
        /// </summary>
        public IEnumerable<VerifitMeasurementResult> PreviousResults { get; set; }

        /// <summary>
        /// The type of the measurement performed in this subtask.
        /// </summary>
        public MeasurementType Type { get; set; }

        /// <summary>
        /// Gets or sets the measurement levels for the Real Ear measurement.
        /// </summary>
        public LevelId[] PreferredLevels { get; set; }
    }
}
