/*
 * Prescribes the tinnitus-related product register units, each exported as a singleton
 * IPrescribeUnit keyed by its ProdRegsUnitName. Every Prescribe wraps the unit spec found under
 * that name in the context, sets fixed or derived entries and converts the result back to a
 * ProdRegsUnit. The sound unit turns the preferred relief sound into a noise type and a
 * modulation, then derives a shaping vector that is all zeros unless the device variant reports
 * tinnitus treatment as available. The volume unit consults the same treatment variant to decide
 * whether the maximum limits are written.
 */
using System;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    class TinnitusLocalVolumeControl : IPrescribeUnit
    {
        public string ProdRegsUnitName => "TinnitusLocalVolumeControl";

        /// <summary>
        /// Local volume control for tinnitus is always written as disabled.
        /// </summary>
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["TinnitusLocalVolumeControlEnable", false] = "Disable"
            }.ToProdRegsUnit();
        }
    }

    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    class PrescribeTinnitusSound : IPrescribeUnit
    {
        private readonly ITinnitusPrescriber tinnitusPrescriber;
        private readonly Syrora.MpConfig.IQueryVariabilityModel queryVariabilityModel;
        private readonly IFittingBandsProvider fittingBandsProvider;

        [ImportingConstructor]
        public PrescribeTinnitusSound(ITinnitusPrescriber tinnitusPrescriber, Syrora.MpConfig.IQueryVariabilityModel queryVariabilityModel, IFittingBandsProvider fittingBandsProvider)
        {
            this.tinnitusPrescriber = tinnitusPrescriber;
            this.queryVariabilityModel = queryVariabilityModel;
            this.fittingBandsProvider = fittingBandsProvider;
        }
        public string ProdRegsUnitName => "TinnitusSound";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            // The signal generator and level steering start off; the noise settings below follow
            // from the preference data.
            var prodRegsUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["SignalGeneratorOn", false] = "Off",
                ["LevelSteeringOn", false] = "Off"
            };
            GetNoiseTypeAndModulation(prescribeContext.PreferenceData, out var noiseType, out var modulation);
            prodRegsUnit["NoiseType", false] = noiseType;
            prodRegsUnit["SignalModulation", false] = modulation;
            // ShapingLevel uses the mapped noise type name, so Ocean sounds are shaped as their
            // base colour.
            prodRegsUnit["ShapingLevel", false] = GetPrescribedShapingLevel(noiseType, prescribeContext);

            return prodRegsUnit.ToProdRegsUnit();
        }

        /// <summary>
        /// Maps the relief sound identifier to a noise colour and a modulation. Ocean1 to Ocean3
        /// reuse White, Pink and Red with Ocean modulation. Any unknown or null identifier falls
        /// back to Shaped with modulation Off.
        /// </summary>
        private static void GetNoiseTypeAndModulation(PreferenceData preferenceData, out string noiseType, out string modulation)
        {
            noiseType = preferenceData.DefaultTinnitusNoiseType;
            modulation = "Off";

            switch (noiseType)
            {
                case "FVM.TinnitusReliefSounds.ShapedToAudiogram":
                    noiseType = "Shaped";
                    break;
                case "FVM.TinnitusReliefSounds.White":
                    noiseType = "White";
                    break;
                case "FVM.TinnitusReliefSounds.Pink":
                    noiseType = "Pink";
                    break;
                case "FVM.TinnitusReliefSounds.Red":
                    noiseType = "Red";
                    break;
                case "FVM.TinnitusReliefSounds.Ocean1":
                    noiseType = "White";
                    modulation = "Ocean";
                    break;
                case "FVM.TinnitusReliefSounds.Ocean2":
                    noiseType = "Pink";
                    modulation = "Ocean";
                    break;
                case "FVM.TinnitusReliefSounds.Ocean3":
                    noiseType = "Red";
                    modulation = "Ocean";
                    break;
                default:
                    noiseType = "Shaped";
                    break;
            }

        }

        /// <summary>
        /// Returns one shaping level per fitting band, either flat zero or taken from the tinnitus
        /// prescriber.
        /// </summary>
        private double[] GetPrescribedShapingLevel(string noiseTypeName, IPrescribeContext prescribeContext)
        {
            var instrument = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side);
            var id = instrument.InstrumentKey;
            
            // Single throws unless the device has exactly one FVM.TinnitusTreatment variant.
            bool isTreatment = queryVariabilityModel.GetVariants(id.ToHearingDeviceConfiguration(), "FVM.TinnitusTreatment").Single() == "FVM.TinnitusTreatment.Available";
            if (!isTreatment)
            {
                // Without treatment the vector is flat zero, e.g. 12 fitting bands give twelve 0.0
                // values.
                return Enumerable.Repeat(0d, fittingBandsProvider.GetFittingBands(id, prescribeContext)).ToArray();
            }

            // Names outside the four colours map to Shaped, matching the fallback in
            // GetNoiseTypeAndModulation.
            var type = noiseTypeName switch
            {
                "Shaped" => TinnitusNoiseType.Shaped,
                "White" => TinnitusNoiseType.White,
                "Pink" => TinnitusNoiseType.Pink,
                "Red" => TinnitusNoiseType.Red,
                _ => TinnitusNoiseType.Shaped
            };
            // The prescriber computes the vector from the context, the instrument and the noise
            // type.
            return tinnitusPrescriber.GetTinnitusPrescriptionVector(prescribeContext, instrument, type);
        }
    }

    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    class PrescribeTinnitusVolumeHcp : IPrescribeUnit
    {
        public string ProdRegsUnitName => "TinnitusVolumeHCP";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            // The HCP volume range is fixed at -5 to 5 for every device.
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["VolumeControlMax", false] = 5d,
                ["VolumeControlMin", false] = -5d,
            }.ToProdRegsUnit();
        }
    }

    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    class PrescribeTinnitusVolume : IPrescribeUnit
    {
        private readonly Syrora.MpConfig.IQueryVariabilityModel queryVariabilityModel;

        [ImportingConstructor]
        public PrescribeTinnitusVolume(Syrora.MpConfig.IQueryVariabilityModel queryVariabilityModel)
        {
            this.queryVariabilityModel = queryVariabilityModel;
        }

        public string ProdRegsUnitName => "TinnitusVolume";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var volume = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            var device = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).InstrumentKey.ToHearingDeviceConfiguration();
            // This is the same treatment check as in the sound unit; Single throws on zero or
            // several variants.
            var isTreatment = queryVariabilityModel.GetVariants(device, "FVM.TinnitusTreatment").Single() == "FVM.TinnitusTreatment.Available";
            if (!isTreatment)
            {
                // Maximum limits are written only when treatment is not available; otherwise they
                // keep whatever the wrapped spec holds.
                volume["VolumeControlMaxLimitGlobal", false] = 5d;
                volume["VolumeControlMaxLimitLocal", false] = 5d;
            }
            // Minimum limits are always -5, both global and local.
            volume["VolumeControlMinLimitGlobal", false] = -5d;
            volume["VolumeControlMinLimitLocal", false] = -5d;
            return volume.ToProdRegsUnit();
        }
    }
}
