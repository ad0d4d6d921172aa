/*
 * Gives read access to the transfer functions a concrete acoustical model holds (vent, simple and
 * coil input, output, unaided, REM reference gains and HL conversion), along with its frequency
 * grid, environment type and vent-HI combinator.
 */
using Phx = Galmeria.Phoenix.BusinessLogic;
using System.ComponentModel.Design;
using ATE = Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal interface IConcreteAcousticalModel
    {
        Phx.AcousticalTransferFunction VentGain { get; }
        Phx.AcousticalTransferFunction SimpleInputGain { get; }
        Phx.AcousticalTransferFunction CoilInputGain { get; }
        Phx.AcousticalTransferFunction OutputGain { get; }
        Phx.AcousticalTransferFunction UnaidedGain { get; }
        Phx.AcousticalTransferFunction RemReferenceGain { get; }

        IVentHiCombinator VentHiCombinator { get; }
        Phx.AcousticalTransferFunction ConversionHL { get; }
        double[] ModelFrequencies { get; }
        SimulationEnvironmentType SimulationEnvType { get; }
        bool UseMicPositionDependentInputGain { get; }

        /// <summary>
        /// Receives the AcousticalModelCacheKey that identifies which model configuration is set
        /// up.
        /// </summary>
        void Initialize(AcousticalModelCacheKey acousticalModelCacheKey);

        /// <summary>
        /// Returns an input gain for an incidence angle; the microphone position is nullable, so a
        /// caller may pass none.
        /// </summary>
        Phx.AcousticalTransferFunction GetInputGain(FreeFieldAngle incidenceAngle, MicrophonePosition? microphonePosition);
    }
}
