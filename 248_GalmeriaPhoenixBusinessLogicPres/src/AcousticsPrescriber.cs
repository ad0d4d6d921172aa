// Own code: IAcousticsPrescriber, the acoustics half of the prescription service that nothing implemented,
// written from its caller (PrescriptionService) over the engine's own hook, earpiece, vent and binaural prescribers.
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Per ear: the hook, then the earpiece for the hook, then the vent for the earpiece (prescribers of the
    /// instrument's device type); options the caller fixed in the partial acoustics are kept. Both ears' earpieces
    /// and vents are then aligned by the binaural acoustics rules.
    /// </summary>
    [Export(typeof(IAcousticsPrescriber), IsSingleton = true)]
    internal sealed class AcousticsPrescriber : IAcousticsPrescriber
    {
        /// <summary>
        /// The device type used whenever an instrument key names none; it decides which earpiece
        /// and vent prescriber is picked.
        /// </summary>
        private const string DefaultHearingDeviceType = "HIPC.HearingDeviceType.HI";

        private readonly IHookPrescriber hookPrescriber;
        /// <summary>
        /// One earpiece and one vent prescriber per device type. They are picked with Single, which
        /// throws if none or more than one matches.
        /// </summary>
        private readonly IEarPiecePrescriber[] earPiecePrescribers;
        private readonly IVentPrescriber[] ventPrescribers;
        private readonly IPrescribeUnit[] prescribeUnits;
        private readonly IRationaleCalculator rationaleCalculator;
        private readonly IQueryHipcModel hipcModel;

        [ImportingConstructor]
        public AcousticsPrescriber(IHookPrescriber hookPrescriber, IEarPiecePrescriber[] earPiecePrescribers, IVentPrescriber[] ventPrescribers,
            IPrescribeUnit[] prescribeUnits, IRationaleCalculator rationaleCalculator, IQueryHipcModel hipcModel)
        {
            this.hookPrescriber = hookPrescriber;
            this.earPiecePrescribers = earPiecePrescribers;
            this.ventPrescribers = ventPrescribers;
            this.prescribeUnits = prescribeUnits;
            this.rationaleCalculator = rationaleCalculator;
            this.hipcModel = hipcModel;
        }

        public Sideable<AcousticsConfiguration> Prescribe(PreferenceData hcpPreferenceData, ClinicalPatientData clientData,
            Sideable<InstrumentSelectionData> instrumentSelections, Sideable<AcousticsConfiguration> partialAcoustics)
        {
            // Only the sides that StrictSides yields are prescribed; every loop and the result use
            // this same array.
            var sides = instrumentSelections.StrictSides().ToArray();
            var hooks = new Sideable<AcousticOption>();
            var earpieces = new Sideable<AcousticOption>();
            var vents = new Sideable<AcousticOption>();
            var withAcoustics = new Sideable<InstrumentSelectionData>();
            foreach (var side in sides)
            {
                // Each side is worked on as Copy() of the caller's selection. Apply writes the
                // chosen hook and earpiece into these copies, never into instrumentSelections
                // itself.
                withAcoustics.Assign(side, instrumentSelections.Value(side).Copy());
            }

            foreach (var side in sides)
            {
                var instrument = withAcoustics.Value(side);
                // An option of this type in the partial acoustics wins, and a prescriber runs only
                // when Fixed finds none. For example, a fixed hook with no earpiece keeps the hook
                // and prescribes the earpiece for it.
                var hook = Fixed(partialAcoustics, side, AcousticType.Hook) ?? hookPrescriber.Prescribe(instrument);
                var earpiece = Fixed(partialAcoustics, side, AcousticType.Earpiece)
                    ?? earPiecePrescribers.Single(prescriber => prescriber.HearingDeviceType == DeviceType(instrument))
                        .Prescribe(Context(clientData, side, withAcoustics, hcpPreferenceData), clientData, withAcoustics, hook, side);
                hooks.Assign(side, hook);
                earpieces.Assign(side, earpiece);
            }

            // Lazy: the per-side vent targets are computed only if the binaural prescriber reads
            // them, only once, and from withAcoustics as it stands at that first read.
            var binaural = new BinauralAcousticsPrescriber(
                new System.Lazy<Sideable<Target>>(() => VentTargets(clientData, withAcoustics, sides)), hipcModel);
            // Runs before Apply, so any earpiece it changes is the one written into the instrument
            // and the one the vents are prescribed for.
            binaural.PrescribeEarpieces(withAcoustics, earpieces);
            foreach (var side in sides)
            {
                // Hook and earpiece go into the instrument key before the vent prescriber sees it.
                Apply(withAcoustics.Value(side), hooks.Value(side), earpieces.Value(side));
                vents.Assign(side, Fixed(partialAcoustics, side, AcousticType.Vent)
                    ?? ventPrescribers.Single(prescriber => prescriber.HearingDeviceType == DeviceType(withAcoustics.Value(side)))
                        .Prescribe(Context(clientData, side, withAcoustics, hcpPreferenceData), clientData, withAcoustics, side));
            }

            // Vents are aligned only after both sides have one; the vents themselves are never
            // written into the instrument keys.
            binaural.PrescribeVent(withAcoustics, vents, earpieces);

            var result = new Sideable<AcousticsConfiguration>();
            foreach (var side in sides)
            {
                result.Assign(side, new AcousticsConfiguration
                {
                    AcousticOptions = new[] { hooks.Value(side), earpieces.Value(side), vents.Value(side) }.Where(option => option != null).ToArray(),
                });
            }

            return result;
        }

        private static string DeviceType(InstrumentSelectionData instrument) => instrument.InstrumentKey.HearingDeviceType() ?? DefaultHearingDeviceType;

        /// <summary>
        /// Null when the partial acoustics, the side or its options are missing, or when no option
        /// has this type; null means prescribe. If several options share a type, the first is used.
        /// </summary>
        private static AcousticOption Fixed(Sideable<AcousticsConfiguration> partialAcoustics, StrictSide side, AcousticType type) =>
            partialAcoustics?.Value(side)?.AcousticOptions?.FirstOrDefault(option => option.AcousticType == type);

        /// <summary>
        /// Every context is for the prescribed adaptation step and the side's first program setup,
        /// or null when the instrument has no programs.
        /// </summary>
        private PrescribeContext Context(ClinicalPatientData clientData, StrictSide side, Sideable<InstrumentSelectionData> instruments, PreferenceData preferences) =>
            new PrescribeContext(clientData, side, instruments, preferences, AdaptationStep.Prescribed,
                instruments.Value(side).Programs?.ProgramSetups?.FirstOrDefault(), null, prescribeUnits);

        /// <summary>The vent is prescribed for the hook and earpiece just prescribed.</summary>
        private static void Apply(InstrumentSelectionData instrument, params AcousticOption[] options)
        {
            var chosen = options.Where(option => option != null).ToArray();
            // Options already on the key are kept unless a chosen option has the same type, and
            // chosen ones go last. For example, a key holding [hook H1, vent V1] with chosen [hook
            // H2, earpiece E2] becomes [V1, H2, E2].
            var kept = (instrument.InstrumentKey.GetAcousticOptions() ?? new AcousticOption[0])
                .Where(option => chosen.All(choice => choice.AcousticType != option.AcousticType));
            instrument.InstrumentKey.SetAcousticOptions(kept.Concat(chosen).ToArray());
        }

        private Sideable<Target> VentTargets(ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instruments, StrictSide[] sides)
        {
            var targets = new Sideable<Target>();
            foreach (var side in sides)
            {
                // One target per prescribed side, taken from the rationale calculator.
                targets.Assign(side, rationaleCalculator.CalculateVentPrescriptionTarget(clientData, instruments, side));
            }

            return targets;
        }
    }
}
