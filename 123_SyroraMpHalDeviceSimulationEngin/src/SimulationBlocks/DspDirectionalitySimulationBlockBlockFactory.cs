
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <summary>
    ///     Factory for <see cref="DspDirectionalitySimulationBlock" />
    /// </summary>
    class DspDirectionalitySimulationBlockBlockFactory : SimulationBlockFactoryBase<DspDirectionalitySettings>
    {
        #region Public methods

        /// <summary>
        ///     Creates an instance of <see cref="DspDirectionalitySimulationBlock" />
        /// </summary>
        /// <param name="settings">The settings to be used</param>
        /// <returns>New instance of <see cref="DspDirectionalitySimulationBlock" /></returns>
        public override ISimulationBlock Create(Settings settings)
        {
            // A settings object of any other type is passed in as null rather than throwing here.
            return new DspDirectionalitySimulationBlock(settings as DspDirectionalitySettings);
        }

        #endregion
    }
}
