/*
 * Fills the InputSource register unit for one side. Two of its values are looked up in the
 * variability model for that side's instrument and program, and the rest are fixed. Prescribe
 * reads the side's instrument key and passes it to GetMicrophoneInput and GetAuxiliaryInput, which
 * return short value names such as Default, Off or Minus6dB. GetMicrophoneInput first uses
 * GetSlotCount to spot a shadow program on a one-slot instrument, then tries up to three variant
 * paths in turn.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeInputSource : IPrescribeUnit
    {
        /// <summary>
        /// Used both as a value written to registers and as the suffix searched for in the last
        /// microphone variant list, so changing it affects both uses.
        /// </summary>
        private const string Default = "Default";

        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly IQueryVariabilityModelUtility queryVariabilityModelUtility;

        [ImportingConstructor]
        public PrescribeInputSource(IQueryVariabilityModelUtility queryVariabilityModelUtility, IQueryVariabilityModel queryVariabilityModel)
        {
            this.queryVariabilityModel = queryVariabilityModel;
            this.queryVariabilityModelUtility = queryVariabilityModelUtility;
        }
        
        public string ProdRegsUnitName
        {
            get { return "InputSource"; }
        }

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            // The instrument key of the side being prescribed; both helpers query the variability
            // model with it.
            var instrumentId = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).InstrumentKey;

            // WirelessSoundQuality, CrosSourceMixing and CrosStreamBalance are constants; only the
            // microphone and auxiliary entries vary with patient, instrument and program.
            ProdRegsUnit unitResult = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {   
                // MicrophoneInput :-) we want ShortEnum eg Off, Default, Minus6dB...
                ["MicrophoneInput", false] = GetMicrophoneInput(prescribeContext.ClinicalPatient, instrumentId, prescribeContext.ProgramSetup),

                // AuxiliaryInput eg Off, Default
                ["AuxiliaryInput", false] = GetAuxiliaryInput(instrumentId, prescribeContext.ProgramSetup),

                // WirelessSoundQuality eg Off, Default
                ["WirelessSoundQuality", false] = Default,

                // CrosSourceMixing eg MicOnly
                ["CrosSourceMixing", true] = "MicOnly",

                ["CrosStreamBalance", true] = 0.0
                    
            }.ToProdRegsUnit();

            return unitResult;
        }

        /// <summary>
        /// Returns the first answer found in this order: Default for a shadow program on a one-slot
        /// instrument, then the pediatric prescription variant for a child, then the general
        /// prescription variant, and finally Minus6dB, Default or Off from the plain gain variants.
        /// </summary>
        private string GetMicrophoneInput(ClinicalPatientData clientData, HipcConfiguration instrumentId, ProgramSetup programSetup)
        {
            var slotCount = GetSlotCount(instrumentId);
            // First check the shadow programs
            if (programSetup.ProgramTemplate.Contains("ShadowCalculated") && slotCount == 1)
            {
                return Default;
            }

            var microphoneInputMixPath = "PTM.MicPathInputGainPrescriptionPediatric";
            var hearingDeviceConfiguration = instrumentId.ToHearingDeviceConfiguration();

            var variants = queryVariabilityModel.GetVariants(hearingDeviceConfiguration, programSetup.ProgramTemplate, microphoneInputMixPath);

            // The pediatric path is taken only for a child with a non-empty list; an adult, or a
            // null or empty list, falls through to the general prescription path.
            if (clientData.IsChild() && variants != null && variants.Any())
            {
                // Single throws if more than one variant is returned; the value kept is the text
                // after the last dot, so a variant ending in .Minus6dB yields Minus6dB.
                return variants.Single().Split('.').Last();
            }

            microphoneInputMixPath = "PTM.MicPathInputGainPrescription";
            variants = queryVariabilityModel.GetVariants(hearingDeviceConfiguration, programSetup.ProgramTemplate, microphoneInputMixPath);

            if (variants != null && variants.Any())
            {
                return variants.Single().Split('.').Last();
            }

            // As with the two lookups above, a null result from GetVariants falls back to Off.
            microphoneInputMixPath = "PTM.MicPathInputGain";
            variants = queryVariabilityModel.GetVariants(hearingDeviceConfiguration, programSetup.ProgramTemplate, microphoneInputMixPath);

            if (variants == null)
            {
                return "Off";
            }

            // Minus6dB is tested first, so a list holding both variants yields Minus6dB; a list
            // holding neither, including an empty one, yields Off.
            if (variants.Contains(FormattableString.Invariant($"{microphoneInputMixPath}.Minus6dB")))
            {
                return "Minus6dB";
            }
            if (variants.Contains(FormattableString.Invariant($"{microphoneInputMixPath}.Default")))
            {
                return Default;
            }

            // Default Off
            return "Off";
        }

        private string GetAuxiliaryInput(HipcConfiguration instrumentId, ProgramSetup programSetup)
        {
            // GetValueOrDefault turns a null answer into false, so a check that gives no result
            // produces Off.
            var isTelecoil_Shoe = queryVariabilityModelUtility!.SafeContainsVariation(queryVariabilityModel, 
                instrumentId, programSetup, "PTM.InputChannelSelectorTelecoilShoe", new[] { "Telecoil", "Shoe" }).GetValueOrDefault();
            
            return isTelecoil_Shoe ?
                Default : "Off";
        }

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "This comes from ProductConfiguration project")]
        [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "PTM.NumberOfSlots contains SlotCount")]
        private int GetSlotCount(HipcConfiguration instrumentKey)
        {
            // Maps the standard slot variant to a count from 1 to 4; any other string, including
            // null, gives 0, which only matters because it fails the one-slot test.
            string variant = queryVariabilityModel.GetVariant(instrumentKey.ToHearingDeviceConfiguration(), "FVM.NumberofStandardSlots");

            switch (variant)
            {
                case "FVM.NumberofStandardSlots.Slots1":
                    return 1;

                case "FVM.NumberofStandardSlots.Slots2":
                    return 2;

                case "FVM.NumberofStandardSlots.Slots3":
                    return 3;

                case "FVM.NumberofStandardSlots.Slots4":
                    return 4;

                default:
                    return 0;
            }
        }
    }
}
