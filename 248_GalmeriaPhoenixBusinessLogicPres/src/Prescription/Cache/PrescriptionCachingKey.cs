/*
 * Serves as a cache key for prescription results. It holds the patient data, the per-side
 * instrument selection, the preferences, the adaptation step and the per-side external info.
 * Equality and hashing go through the shared comparison helpers, so keys built from separate but
 * equal inputs match.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Cache
{
    internal class PrescriptionCachingKey : IDeepCopy
    {
        public ClinicalPatientData ClientData { get; }

        public Sideable<InstrumentSelectionData> InstrumentSelection { get; }

        public PreferenceData Preferences { get; }

        public AdaptationStep AdaptationStep { get; }

        public Sideable<PrescriptionExternalInfo> ExternalInfo { get; }

        public PrescriptionCachingKey(
            ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelection,
            PreferenceData preferences, AdaptationStep adaptationStep, Sideable<PrescriptionExternalInfo> externalInfo)
        {
            ClientData = clientData;
            InstrumentSelection = instrumentSelection;
            Preferences = preferences;
            AdaptationStep = adaptationStep;
            ExternalInfo = externalInfo;
        }

        /// <summary>
        /// Deep-copies each part through its own Copy, so the copy shares no mutable data with this
        /// key. A null side container stays null because of the ?. operator, and AdaptationStep is
        /// passed as is.
        /// </summary>
        public object Copy() =>
            new PrescriptionCachingKey(ClientData.Copy(), InstrumentSelection?.Select(selection => selection.Copy()), Preferences.Copy(), AdaptationStep, ExternalInfo?.Select(x => x.Copy()));

        /// <summary>
        /// All five parts must match, and each part is compared by its helper rather than by
        /// reference.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is PrescriptionCachingKey key
            && ClinicalPatientDataComparison.AreClinicalPatientsDataEqual(ClientData, key.ClientData)
            && SessionDataComparison.AreSelectionsEqual(InstrumentSelection, key.InstrumentSelection)
            && PreferenceDataComparison.ArePreferenceDatasDataEqual(Preferences, key.Preferences)
            && AdaptationStep == key.AdaptationStep
            && PrescriptionExternalInfoComparison.AreExternalInfosEqual(ExternalInfo, key.ExternalInfo);

        /// <summary>
        /// Folds the five part hashes with the 17/23 multiply-add pattern, and unchecked lets
        /// overflow wrap instead of throw. Each helper's hash must agree with its matching equality
        /// helper, or equal keys would land in different buckets.
        /// </summary>
        public override int GetHashCode() =>
            unchecked(
                (((17 * 23 +
                    ClinicalPatientDataComparison.GetClinicalPatientDataHashCode(ClientData)) * 23 +
                        SessionDataComparison.GetSelectionHashCode(InstrumentSelection)) * 23 +
                        PreferenceDataComparison.GetPreferenceDatatDataHashCode(Preferences)) * 23 +
                        AdaptationStep.GetHashCode()) * 23 +
                        PrescriptionExternalInfoComparison.GetExternalInfoHashCode(ExternalInfo);
    }
}
