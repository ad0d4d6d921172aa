using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Holds all needed instances to convert HaControl model to ChipCommands structure
    /// For example TransducerInfo values and start / stop Programs for different modes.
    /// </summary>
    public class ProductionSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductionSettings"/> class.
        /// </summary>
        /// <param name="defaultProductionSettings">Memory map value for production default.</param>
        /// <param name="buildTimeVariables">List of available variables.</param>
        /// <param name="buildTimeControlAndProgramCycleSetup">List of control to program cycles.</param>
        public ProductionSettings(IMemoryMapContainer defaultProductionSettings, IVariable[] buildTimeVariables,
            IVariable[] buildTimeControlAndProgramCycleSetup)
        {
            // The arrays are stored by reference, so later changes by the caller show through
            // these properties.
            this.DefaultProductionSettings = defaultProductionSettings;
            this.BuildTimeVariables = buildTimeVariables;
            this.BuildTimeControlAndProgramCycleSetup = buildTimeControlAndProgramCycleSetup;
        }

        /// <summary>
        /// Gets Memory map value for production default.
        /// </summary>
        public IMemoryMapContainer DefaultProductionSettings { get; }

        /// <summary>
        /// Gets List of available variables.
        /// </summary>
        public IVariable[] BuildTimeVariables { get; }

        /// <summary>
        /// Gets List of control to program cycles.
        /// </summary>
        public IVariable[] BuildTimeControlAndProgramCycleSetup { get; }
    }
}
