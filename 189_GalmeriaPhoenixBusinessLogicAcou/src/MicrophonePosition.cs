// using Galmeria.Phoenix.BusinessLogic.InstrumentConfigurationEngine;
using ATE = Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Microphone location, passed as a nullable value to IConcreteAcousticalModel.GetInputGain.
    /// </summary>
    internal enum MicrophonePosition
    {
        /// <summary>
        /// Being first, Undefined is the default value.
        /// </summary>
        Undefined,
        Front,
        Rear
    }
}
