/*
 * Works out which noise-suppression variant the selected instrument supports for a fitting
 * session. It takes the session's instrument selection snapshot, prefers the left instrument over
 * the right, looks up the variant string for the noise-suppression feature in the variability
 * model, and maps that string through the instrument generation.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(INoiseSuppressionVariantSupport), IsSingleton = true)]
    internal class NoiseSuppressionVariantSupport : INoiseSuppressionVariantSupport
    {
        [ImportingConstructor]
        public NoiseSuppressionVariantSupport(
            IInstrumentSelectionManager instrumentSelectionManager,
            IQueryHipcModel hipcModel,
            IQueryVariabilityModel variabilityModel)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.hipcModel = hipcModel;
            this.variabilityModel = variabilityModel;
        }

        /// <summary>
        /// A null or empty session id, a null snapshot, or a snapshot with neither side selected
        /// all yield null rather than an error.
        /// </summary>
        public NoiseSuppressionVariant? GetSupportedNoiseSuppressionVariant(string fittingSessionId)
        {
            if (string.IsNullOrEmpty(fittingSessionId))
            {
                return default(NoiseSuppressionVariant?);
            }

            var instruments = instrumentSelectionManager.GetInstrumentSelectionSnapshot(fittingSessionId);
            if (instruments != null)
            {
                var instrument = instruments.Left ?? instruments.Right;
                if (instrument != null)
                {
                    return GetVariant(instrument);
                }
            }

            return default(NoiseSuppressionVariant?);
        }

        private NoiseSuppressionVariant GetVariant(InstrumentKey instrument)
        {
            HearingDeviceConfiguration hearingDeviceConfiguration = instrument.InstrumentId.ToHearingDeviceConfiguration();
            // Version.Parse throws when the generation string is null or not in a version format
            // such as "2.1".
            Version generation = Version.Parse(instrument.InstrumentGeneration);
            // The feature key is fixed; the returned string is interpreted by the
            // generation-specific mapping on the next line.
            string variant = this.variabilityModel.GetVariant(hearingDeviceConfiguration, "FVM.NoiseSuppressionControl");
            return generation.GetSupportedNoiseSuppressionVariantFromModelData(variant);
        }

        private readonly IInstrumentSelectionManager instrumentSelectionManager;
        private readonly IQueryHipcModel hipcModel;
        private readonly IQueryVariabilityModel variabilityModel;
    }
}
