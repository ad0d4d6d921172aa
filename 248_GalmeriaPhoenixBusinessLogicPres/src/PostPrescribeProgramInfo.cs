/*
 * Fills the ProgramInfo unit after the main prescription, writing per-program flags for P1 to P4
 * that summarize values prescribed elsewhere. Prescribe wraps the unit spec, resolves the side's
 * instrument, and sets the tinnitus sound generator, mic path, booster and program template
 * entries in turn. The mic path and booster values are read back from the InputSource and
 * NoiseSuppression units in hiProdRegs, so those units must already be prescribed. Mic path and
 * booster flags that the unit does not support are written as null. The variability model is
 * consulted only to check whether a program template offers the noise suppression booster.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;
using ExportAttribute = Galmeria.Phoenix.Composition.ExportAttribute;
using ImportingConstructorAttribute = Galmeria.Phoenix.Composition.ImportingConstructorAttribute;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export("ProgramInfo", typeof(IPostPrescribeUnit), IsSingleton = true)]
    internal class PostPrescribeProgramInfo : IPostPrescribeUnit
    {
        /// <summary>
        /// These strings are both written into the flags and compared against prescribed values.
        /// </summary>
        private const string OnValue = "On";
        private const string OffValue = "Off";
        private readonly IQueryVariabilityModel queryVariabilityModel;

        [ImportingConstructor]
        public PostPrescribeProgramInfo(IQueryVariabilityModel queryVariabilityModel)
        {
            this.queryVariabilityModel = queryVariabilityModel;
        }
        public string ProdRegsUnitName => "ProgramInfo";

        public ProdRegsUnit Prescribe(HIProdRegs hiProdRegs, IPrescribeContext prescribeContext)
        {
            ProdRegsUnitWrapper programInfoUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            InstrumentSelectionData instrument = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side);

            PrescribeInfoTinnitusSoundGenerator(programInfoUnit);
            PrescribeInfoMicPathOn(programInfoUnit, hiProdRegs, instrument);
            PrescribeInfoBooster(programInfoUnit, hiProdRegs, instrument);
            PrescribeProgramTemplate(programInfoUnit, instrument);

            return programInfoUnit.ToProdRegsUnit();
        }

        /// <summary>
        /// Sets Off for P1 to P4 regardless of instrument or programs.
        /// </summary>
        private static void PrescribeInfoTinnitusSoundGenerator(ProdRegsUnitWrapper programInfoUnit)
        {
            programInfoUnit["InfoTSGOnP1"] = OffValue;
            programInfoUnit["InfoTSGOnP2"] = OffValue;
            programInfoUnit["InfoTSGOnP3"] = OffValue;
            programInfoUnit["InfoTSGOnP4"] = OffValue;
        }

        private void PrescribeProgramTemplate(ProdRegsUnitWrapper programInfoUnit, InstrumentSelectionData instrument)
        {
            // A null template, as for an empty program slot, becomes an empty string. Otherwise
            // the last dot-separated segment is kept, so "PTM.Template.Music" gives "Music".
            string GetProgramTemplateValueOrDefault(string ptmTemplate)
            {
                if (ptmTemplate == null)
                {
                    return string.Empty;
                }

                return ptmTemplate.Split('.').Last();
            }

            // P1 is read without a null-conditional, so a missing P1 program throws here, while P2
            // to P4 may be absent.
            programInfoUnit["InfoProgramTemplateOnP1", true] =
                GetProgramTemplateValueOrDefault(instrument.Programs[ProgramId.P1].ProgramTemplate);

            programInfoUnit["InfoProgramTemplateOnP2", true] =
                GetProgramTemplateValueOrDefault(instrument.Programs[ProgramId.P2]?.ProgramTemplate);

            programInfoUnit["InfoProgramTemplateOnP3", true] =
                GetProgramTemplateValueOrDefault(instrument.Programs[ProgramId.P3]?.ProgramTemplate);

            programInfoUnit["InfoProgramTemplateOnP4", true] =
                GetProgramTemplateValueOrDefault(instrument.Programs[ProgramId.P4]?.ProgramTemplate);
        }

        private static void PrescribeInfoMicPathOn(ProdRegsUnitWrapper programInfoUnit, HIProdRegs hiProdRegs, InstrumentSelectionData instrument)
        {
            // For an unsupported property, null is written and GetInfoMicPathOn is not called.
            programInfoUnit["InfoMicPathOnP1", true] = programInfoUnit.IsPropertySupported("InfoMicPathOnP1")
                ? GetInfoMicPathOn(hiProdRegs, instrument, ProgramId.P1)
                : null;

            programInfoUnit["InfoMicPathOnP2", true] = programInfoUnit.IsPropertySupported("InfoMicPathOnP2")
                ? GetInfoMicPathOn(hiProdRegs, instrument, ProgramId.P2)
                : null;

            programInfoUnit["InfoMicPathOnP3", true] = programInfoUnit.IsPropertySupported("InfoMicPathOnP3")
                ? GetInfoMicPathOn(hiProdRegs, instrument, ProgramId.P3)
                : null;

            programInfoUnit["InfoMicPathOnP4", true] = programInfoUnit.IsPropertySupported("InfoMicPathOnP4")
                ? GetInfoMicPathOn(hiProdRegs, instrument, ProgramId.P4)
                : null;
        }

        private void PrescribeInfoBooster(ProdRegsUnitWrapper programInfoUnit,HIProdRegs hiProdRegs, InstrumentSelectionData instrument)
        {
            programInfoUnit["InfoBoosterOnP1", true] = programInfoUnit.IsPropertySupported("InfoBoosterOnP1")
                ? GetInfoBoosterValue(hiProdRegs, instrument, ProgramId.P1)
                : null;

            programInfoUnit["InfoBoosterOnP2", true] = programInfoUnit.IsPropertySupported("InfoBoosterOnP2")
                ? GetInfoBoosterValue(hiProdRegs, instrument, ProgramId.P2)
                : null;

            programInfoUnit["InfoBoosterOnP3", true] = programInfoUnit.IsPropertySupported("InfoBoosterOnP3")
                ? GetInfoBoosterValue(hiProdRegs, instrument, ProgramId.P3)
                : null;

            programInfoUnit["InfoBoosterOnP4", true] = programInfoUnit.IsPropertySupported("InfoBoosterOnP4")
                ? GetInfoBoosterValue(hiProdRegs, instrument, ProgramId.P4)
                : null;
        }

        /// <summary>
        /// Returns On when all of these hold: the program exists, the template does not rule out
        /// the booster, NoiseReductionControl is On (ignoring case), the transition is not
        /// MostHelp, and the beamformer pattern is one of the three adaptive directional patterns.
        /// </summary>
        private string GetInfoBoosterValue(HIProdRegs hiProdRegs, InstrumentSelectionData instrument, ProgramId program)
        {
            ProgramSetup programSetup = instrument.Programs[program];

            if(programSetup == null)
            {
                return OffValue;
            }

            string[] noiseSuppressionBoosterFeature = queryVariabilityModel.GetVariants(instrument.InstrumentKey.ToHearingDeviceConfiguration(), programSetup.ProgramTemplate, "PTM.NoiseSuppressionBooster");

            //No NS Booster feature in the PTM
            if (noiseSuppressionBoosterFeature != null && noiseSuppressionBoosterFeature.Length == 1
                && noiseSuppressionBoosterFeature[0] != "PTM.NoiseSuppressionBooster.On")
            {
                return OffValue;
            }

            // Reads this program's already prescribed NoiseSuppression unit, indexed by the
            // program's own ProgramId.
            ProdRegsUnit ptmPrescribedNoiseSuppression = hiProdRegs[programSetup.ProgramId].GetUnit("NoiseSuppression");
            string noiseSuppressionControl = ProdRegsUnitValues.StringValue(ptmPrescribedNoiseSuppression, "NoiseReductionControl");
            string beamFormerPattern = ProdRegsUnitValues.StringValue(ptmPrescribedNoiseSuppression, "BeamFormerPattern");
            string beamFormerAndNoiseReductionTransition = ProdRegsUnitValues.StringValue(ptmPrescribedNoiseSuppression, "BeamFormerAndNoiseReductionTransition");

            // The control comparison ignores case, while the transition and pattern comparisons
            // use exact string equality.
            if (noiseSuppressionControl.Equals(OnValue, StringComparison.InvariantCultureIgnoreCase) && beamFormerAndNoiseReductionTransition != "MostHelp")
            {
                if (beamFormerPattern == "AdaptiveDir" || beamFormerPattern == "AdaptiveDirMediumPerformance" ||
                    beamFormerPattern == "AdaptiveDirLowPerformance")
                {
                    return OnValue;
                }
            }

            return OffValue;
        }

        /// <summary>
        /// A missing program reports Off. Otherwise any MicrophoneInput other than Off, compared
        /// ignoring case, reports On, so both "off" and "OFF" give Off.
        /// </summary>
        private static string GetInfoMicPathOn(HIProdRegs hiProdRegs, InstrumentSelectionData instrument, ProgramId program)
        {
            ProgramSetup programSetup = instrument.Programs[program];

            if (programSetup == null)
            {
                return OffValue;
            }

            ProdRegsUnit ptmPrescribedInputSource = hiProdRegs[programSetup.ProgramId].GetUnit("InputSource");
            string microphoneInput = ProdRegsUnitValues.StringValue(ptmPrescribedInputSource, "MicrophoneInput");

            return microphoneInput.Equals(OffValue, StringComparison.InvariantCultureIgnoreCase)
                ? OffValue
                : OnValue;
        }
    }
}
