/*
 * Declares a signal generator that lists the stimulus types it supports and builds an acoustical
 * signal from a definition, an environment and an instrument configuration.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal interface ISignalGenerator
    {
        #region Public Properties

        StimuliType[] StimuliTypes { get; }

        #endregion Public Properties

        #region Public Methods

        AcousticalSignal GenerateSignal(SignalDefinition definition,
            SimulationEnvironmentType environmentType, HipcConfiguration instrument);

        #endregion Public Methods
    }
}
