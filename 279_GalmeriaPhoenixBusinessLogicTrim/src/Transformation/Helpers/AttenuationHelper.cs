/*
 * Returns a microphone input attenuation in dB, which can be non-zero only for shadow-calculated
 * programs. GetAttenuation first asks IsShadowCalculated about the trimmer definition, then looks
 * up the "MicrophoneInput" prod reg value in a fixed table.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    internal static class AttenuationHelper
    {
        /// <summary>
        /// "Default" and "Off" both give 0. Any other key makes the indexer throw
        /// KeyNotFoundException, and a null key throws ArgumentNullException.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, double> PossibleAttenuationValues =
            new Dictionary<string, double>
            {
                ["Default"] = 0,
                ["Minus12dB"] = -12,
                ["Minus9dB"] = -9,
                ["Minus6dB"] = -6,
                ["Minus3dB"] = -3,
                ["Off"] = 0,
            };

        /// <summary>
        /// Needs a program slot, HasBoth true on the instrument data, and a side. It is then true
        /// only when that side's program template for the slot's program contains
        /// "ShadowCalculated".
        /// </summary>
        private static bool IsShadowCalculated(TrimmerDefinition trimmerDefinition)
        {
            if (!trimmerDefinition.ProgramSlot.HasValue)
            {
                return false;
            }

            if (!trimmerDefinition.InstrumentSelectionData.HasBoth())
            {
                return false;
            }

            var programId = ProdRegsUtil.ProgramSlotToProgramId(trimmerDefinition.ProgramSlot.Value);

            if (trimmerDefinition.Side.HasValue)
            {
                ProgramSetup programSetup =
                    trimmerDefinition.InstrumentSelectionData.Value(trimmerDefinition.Side.Value).Programs[programId];

                if (!string.IsNullOrEmpty(programSetup?.ProgramTemplate) &&
                    programSetup.ProgramTemplate.Contains("ShadowCalculated"))
                {
                    return true;
                }
            }

            return false;
        }

        public static double GetAttenuation(TrimmerTransformationArguments arguments)
        {
            // Only shadow calculated sets can have attenuation
            if (!IsShadowCalculated(arguments.TrimmerDefinition))
            {
                return 0;
            }

            // First throws InvalidOperationException when no prod reg is named "MicrophoneInput".
            // The as-cast yields null when that prod reg is not a StringProdRegs.
            var microphoneInput = arguments.AccessibleProdRegs.First(prodReg => prodReg.Name == "MicrophoneInput") as StringProdRegs;

            return PossibleAttenuationValues[microphoneInput?.Value];
        }
    }
}
