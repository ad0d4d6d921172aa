/*
 * Decides whether frequency lowering is active, writing "On" or "Off" into the
 * "FrequencyLoweringEnable" unit from the global "FSVM.FrequencyLoweringPrescription" variant.
 * Only the dead-region-based variant can give "On". It first prescribes the
 * FrequencyLoweringControl unit and reads its prescribed configuration. It then stays off when
 * that value is zero or the program uses the music gain experience.
 */
using System.Linq;
using Syrora.MpConfig;

using Galmeria.Phoenix;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeFrequencyLoweringEnable : IPrescribeUnit
    {
        private readonly IQueryVariabilityModel queryVariabilityModel;

        [ImportingConstructor]
        public PrescribeFrequencyLoweringEnable(IQueryVariabilityModel queryVariabilityModel)
        {
            this.queryVariabilityModel = queryVariabilityModel;
        }

        public string ProdRegsUnitName => "FrequencyLoweringEnable";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            // A prescribed configuration of zero means the control unit chose no frequency
            // lowering.
            const double noFrequencyLowering = 0;

            var output = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            var flVariant = queryVariabilityModel.GetVariant("FSVM.FrequencyLoweringPrescription");

            switch (flVariant)
            {
                case "FSVM.FrequencyLoweringPrescription.NotAvailable":
                case "FSVM.FrequencyLoweringPrescription.AidedSpectrumBased":
                    output["Active", false] = "Off";
                    break;
                case "FSVM.FrequencyLoweringPrescription.DeadRegionBased":
                    // This call prescribes another unit as a dependency, and Single throws unless
                    // exactly one field is named PrescribedConfiguration.
                    var frequencyLoweringControl = prescribeContext.PrescribeUnit("FrequencyLoweringControl", PrescriptionProperty.Standard).DoubleValue.Single(field => field.Name == "PrescribedConfiguration");

                    // For example, a configuration of 0 gives "Off", a nonzero value with music
                    // experience gives "Off", and a nonzero value otherwise gives "On".
                    output["Active", false] = new DoubleComparer(3).Equals(noFrequencyLowering, frequencyLoweringControl.Value) || IsMusicExperience(prescribeContext) ? "Off" : "On";
                    break;
                default:
                    output["Active", false] = "Off";
                    // A null or empty variant throws, while any other unrecognised non-empty
                    // variant leaves the output at "Off".
                    if (string.IsNullOrEmpty(flVariant))
                    {
                        throw new PrescriptionException("Illegal frequency lowering prescription name. Cannot find a frequency lowering rule related for variant : " + flVariant);
                    }
                    break;
            }

            return output.ToProdRegsUnit();
        }

        private bool IsMusicExperience(IPrescribeContext prescribeContext)
        {
            var hearingDeviceConfiguration = prescribeContext.InstrumentKey().ToHearingDeviceConfiguration();
            var gainExperience = queryVariabilityModel.GetVariant(hearingDeviceConfiguration, prescribeContext.ProgramSetup.ProgramTemplate, "PTM.GainExperience");
            // Only this exact variant string counts as music; a null or different variant leaves
            // frequency lowering free to turn on.
            return gainExperience == "PTM.GainExperience.MusicExperience";
        }
    }
}
