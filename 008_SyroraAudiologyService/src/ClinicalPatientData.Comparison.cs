/*
 * Decides whether two ClinicalPatientData graphs carry the same content, and hashes them to match,
 * by walking every nested object instead of using reference or default equality. Both public
 * methods forward to private extension overloads, AreEqualCore and GetHashCodeCore, one per nested
 * type, and the declared type of each field picks the overload used at each level. Every overload
 * settles null first, then either compares fields with short-circuiting && or folds them into a
 * hash that starts at 17 and adds each field as hash * 23 + value. Spectrum and
 * PersonalizationRule values are routed by runtime type, and arrays are handled element by element
 * in order.
 */
using System;

namespace Syrora.AudiologyService
{
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.BusinessLogic;

    /// <summary>
    /// Comparison support for <see cref="ClinicalPatientData"/> type.
    /// </summary>
    public static class ClinicalPatientDataComparison
    {
        /// <summary>
        /// Performs detailed structural comparalizing of <paramref name="x"/> and <paramref name="y"/>.
        /// </summary>
        /// <param name="x">To be compared as <see cref="ClinicalPatientData"/>.</param>
        /// <param name="y">To be compared as <see cref="ClinicalPatientData"/>.</param>
        public static bool AreClinicalPatientsDataEqual(ClinicalPatientData x, ClinicalPatientData y)
        {
            // Because AreEqualCore is a static extension method, calling it on a null x does not
            // throw. Two nulls compare equal, and a single null compares unequal.
            return x.AreEqualCore(y);
        }

        /// <summary>
        /// Calculates the specified structural hash code of <paramref name="x"/>.
        /// </summary>
        /// <remarks>
        ///     It is to be noted that hash algorithm does not fully conform to <see cref="AreClinicalPatientsDataEqual"/> algorith.
        ///     It may generate a false positive results but not a false negative result.
        /// </remarks>
        /// <param name="x">To calculate the hash from.</param>
        /// <returns>The calculated hash from '<paramref name="x"/>'.</returns>
        public static int GetClinicalPatientDataHashCode(ClinicalPatientData x)
        {
            // A null argument yields 0 rather than throwing, since the extension call runs even on
            // a null receiver.
            return x.GetHashCodeCore();
        }

        /// <summary>
        /// Fields are chained with &amp;&amp;, so the first mismatch ends the walk and later nested
        /// comparisons never run. The patient hash below covers the same sixteen fields in the same
        /// order. A field added here needs a matching line there, or equal patients could hash
        /// differently.
        /// </summary>
        private static bool AreEqualCore(this ClinicalPatientData x, ClinicalPatientData y)
        {
            // When either side is null, x == y is true only if both are null, so null equals null
            // and nothing else.
            if (x == null || y == null) { return x == y; }

            // PERF: Determining simple properties should come first.
            var result = x.Id == y.Id &&
                x.AgeInMonths == y.AgeInMonths &&
                x.Audiometry.AreEqualCore(y.Audiometry) &&
                x.Experience.AreEqualCore(y.Experience) &&
                x.FittingRationaleId == y.FittingRationaleId &&
                x.Gender == y.Gender &&
                x.MeasuredAudiograms.AreEqualCore(y.MeasuredAudiograms) &&
                x.PersonalizationRules.AreEqualCore(y.PersonalizationRules) &&
                x.RealEarData.AreEqualCore(y.RealEarData) &&
                x.LanguageCode == y.LanguageCode &&
                x.ABRCorrections.AreEqualCore(y.ABRCorrections) &&
                x.InSituAudiometry.AreEqualCore(y.InSituAudiometry) &&
                x.IsBCAudiogramExcluded.AreEqualCore(y.IsBCAudiogramExcluded) &&
                x.HasSSD.AreEqualCore(y.HasSSD) &&
                x.AudibleContrastThreshold.AreEqualCore(y.AudibleContrastThreshold) &&
                x.SelectedPersonalizationMethod == y.SelectedPersonalizationMethod;

            return result;
        }

        /// <summary>
        /// Compares only the three audiometry settings, each with ==. A null Audiometry matches
        /// only another null.
        /// </summary>
        private static bool AreEqualCore(this Audiometry x, Audiometry y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.AudiometryMethod == y.AudiometryMethod &&
                x.AudiometryTransducer == y.AudiometryTransducer &&
                x.AudiometryUnit == y.AudiometryUnit;

            return result;
        }

        /// <summary>
        /// Left and Right are compared directly with == rather than through another overload, so
        /// both ears must match for the pair to match.
        /// </summary>
        private static bool AreEqualCore(this Sideable<ClientExperience> x, Sideable<ClientExperience> y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Left == y.Left && x.Right == y.Right;

            return result;
        }

        /// <summary>
        /// Each ear's AudiogramSet goes through its own overload, which compares its AC, BC and UCL
        /// audiograms. The left side is checked first, and a mismatch there skips the right.
        /// </summary>
        private static bool AreEqualCore(this Sideable<AudiogramSet> x, Sideable<AudiogramSet> y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Left.AreEqualCore(y.Left) && x.Right.AreEqualCore(y.Right);

            return result;
        }

        /// <summary>
        /// Applies the RealEarData overload to each ear. A null on one ear matches only a null on
        /// the same ear of the other pair.
        /// </summary>
        private static bool AreEqualCore(this Sideable<RealEarData> x, Sideable<RealEarData> y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Left.AreEqualCore(y.Left) && x.Right.AreEqualCore(y.Right);

            return result;
        }

        /// <summary>
        /// Dispatches on exact runtime type: both sides must be the very same class. Audiogram and
        /// PhaseSpectrum are then sent to their richer overloads, and a plain Spectrum compares
        /// frequencies and values. Any other derived type throws ArgumentException instead of
        /// comparing only the base fields.
        /// </summary>
        private static bool AreEqualCore(this Spectrum x, Spectrum y)
        {
            if (x is null || y is null) { return x == y; }

            var xType = x.GetType();
            var yType = y.GetType();
            // An Audiogram and a plain Spectrum with identical frequencies and values are still
            // unequal here, because their classes differ.
            if (xType != yType) { return false; }

            // The casts below cannot fail, because xType equals yType and both have just been
            // matched against the target class.
            if (xType == typeof(Audiogram))
            {
                return ((Audiogram)x).AreEqualCore((Audiogram)y);
            }

            if (xType == typeof(PhaseSpectrum))
            {
                return ((PhaseSpectrum)x).AreEqualCore((PhaseSpectrum)y);
            }

            if (xType != typeof(Spectrum))
            {
                throw new ArgumentException($"Unsupported '{typeof(Spectrum)}' types for comparison.x = '{xType}' and y = '{yType}'", nameof(x));
            }

            // Only reached for an exact Spectrum. Both arrays go through the double[] overload,
            // which requires equal length and equal values at every position.
            var result = x.Frequencies.AreEqualCore(y.Frequencies) && x.Values.AreEqualCore(y.Values);

            return result;
        }

        /// <summary>
        /// Compares the nested audiogram structurally and the UseInSituAudiogram flag with ==.
        /// </summary>
        private static bool AreEqualCore(this InSituAudiometryData x, InSituAudiometryData y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Audiogram.AreEqualCore(y.Audiogram) && x.UseInSituAudiogram == y.UseInSituAudiogram;

            return result;
        }

        private static bool AreEqualCore(this Sideable<bool> x, Sideable<bool> y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Left == y.Left && x.Right == y.Right;

            return result;
        }

        /// <summary>
        /// ModificationDate takes part in equality, so the same threshold value recorded at a
        /// different time compares unequal.
        /// </summary>
        private static bool AreEqualCore(this AudibleContrastThresholdData x, AudibleContrastThresholdData y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.ActValue == y.ActValue && x.ModificationDate == y.ModificationDate;

            return result;
        }

        /// <summary>
        /// All three audiograms must match, and each one goes through the overload chosen by its
        /// declared type.
        /// </summary>
        private static bool AreEqualCore(this AudiogramSet x, AudiogramSet y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.ACAudiogram.AreEqualCore(y.ACAudiogram) && x.BCAudiogram.AreEqualCore(y.BCAudiogram) && x.UCLAudiogram.AreEqualCore(y.UCLAudiogram);

            return result;
        }

        /// <summary>
        /// Mirrors the Spectrum dispatch: both rules must be of the identical runtime class, and
        /// each of the seven listed rule types goes to its own overload. A bare PersonalizationRule
        /// equals any other bare PersonalizationRule, and any unlisted subtype throws
        /// ArgumentException.
        /// </summary>
        private static bool AreEqualCore(this PersonalizationRule x, PersonalizationRule y)
        {
            if (x is null || y is null) { return x == y; }

            var xType = x.GetType();
            var yType = y.GetType();
            // Comparing, for example, a HelpRule with a SoftGainRule returns false here before any
            // field is read.
            if (xType != yType) { return false; }

            if (xType == typeof(BrightnessRule))
            {
                return ((BrightnessRule)x).AreEqualCore((BrightnessRule)y);
            }

            if (xType == typeof(HelpRule))
            {
                return ((HelpRule)x).AreEqualCore((HelpRule)y);
            }

            if (xType == typeof(ProgramAssignmentRule))
            {
                return ((ProgramAssignmentRule)x).AreEqualCore((ProgramAssignmentRule)y);
            }

            if (xType == typeof(SoftGainRule))
            {
                return ((SoftGainRule)x).AreEqualCore((SoftGainRule)y);
            }

            if (xType == typeof(AssistanceRule))
            {
                return ((AssistanceRule)x).AreEqualCore((AssistanceRule)y);
            }

            if (xType == typeof(GainRelaxRule))
            {
                return ((GainRelaxRule)x).AreEqualCore((GainRelaxRule)y);
            }
            
            if (xType == typeof(TransientNoiseReductionRule))
            {
                return ((TransientNoiseReductionRule)x).AreEqualCore((TransientNoiseReductionRule)y);
            }

            // Reaching this check means the type is none of the seven listed subtypes. A new
            // subtype therefore throws until a branch for it is added above.
            if (xType != typeof(PersonalizationRule))
            {
                throw new ArgumentException($"Unsupported '{typeof(PersonalizationRule)}' types for comparison.x = '{xType}' and y = '{yType}'", nameof(x));
            }

            var result = true; // No fields to compare in base type.

            return result;
        }

        /// <summary>
        /// Uses two explicit null checks instead of the x == y form, with the same outcome: both
        /// null is equal, and one null is not.
        /// </summary>
        private static bool AreEqualCore(this RealEarData x, RealEarData y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            // Besides the measured curves, the data origins, setup, angle and all three
            // modification dates must match. A measurement saved again with a new date therefore
            // compares unequal.
            var result = x.DataOriginRECD == y.DataOriginRECD &&
                x.DataOriginREUG == y.DataOriginREUG &&
                x.FreeFieldAngle == y.FreeFieldAngle &&
                x.MeasuredRECD.AreEqualCore(y.MeasuredRECD) &&
                x.MeasuredREUG.AreEqualCore(y.MeasuredREUG) &&
                x.ModificationDateRECD == y.ModificationDateRECD &&
                x.ModificationDateREUG == y.ModificationDateREUG &&
                x.RECDMeasurementSetup == y.RECDMeasurementSetup &&
                x.Correction.AreEqualCore(y.Correction) &&
                x.REAGModificationDate == y.REAGModificationDate &&
                x.RECDMeasurementAcousticsConfiguration.AreEqualCore(y.RECDMeasurementAcousticsConfiguration) &&
                x.VerifitMeasuredRECD.AreEqualCore(y.VerifitMeasuredRECD);

            return result;
        }

        /// <summary>
        /// Per-ear audiogram pair. The Audiogram overload compares each side's frequencies, values
        /// and measurement point tags.
        /// </summary>
        private static bool AreEqualCore(this Sideable<Audiogram> x, Sideable<Audiogram> y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Left.AreEqualCore(y.Left) && x.Right.AreEqualCore(y.Right);

            return result;
        }

        /// <summary>
        /// Extends the plain Spectrum comparison with MeasurementPointTags. Tags are compared in
        /// array order, so the same tags in another order are unequal.
        /// </summary>
        private static bool AreEqualCore(this Audiogram x, Audiogram y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Frequencies.AreEqualCore(y.Frequencies) && x.Values.AreEqualCore(y.Values) && x.MeasurementPointTags.AreEqualCore(y.MeasurementPointTags);

            return result;
        }

        /// <summary>
        /// The option lists must match element by element in order, and AcousticsVerified must
        /// agree.
        /// </summary>
        private static bool AreEqualCore(this AcousticsConfiguration x, AcousticsConfiguration y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.AcousticOptions.AreEqualCore(y.AcousticOptions) && x.AcousticsVerified == y.AcousticsVerified;

            return result;
        }

        /// <summary>
        /// Source, Earpiece and RecdType are compared with ==, and the nested spectrum goes through
        /// the overload for its declared type.
        /// </summary>
        private static bool AreEqualCore(this VerifitRECD x, VerifitRECD y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Source == y.Source && x.Earpiece == y.Earpiece && x.RecdType == y.RecdType && x.Spectrum.AreEqualCore(y.Spectrum);

            return result;
        }

        /// <summary>
        /// A tag matches only when both its frequency and its MeasurementTag match.
        /// </summary>
        private static bool AreEqualCore(this MeasurementPointTag x, MeasurementPointTag y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Frequency == y.Frequency && x.MeasurementTag == y.MeasurementTag;

            return result;
        }

        private static bool AreEqualCore(this AcousticOption x, AcousticOption y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.AcousticType == y.AcousticType && x.Value == y.Value;

            return result;
        }

        /// <summary>
        /// Adds Phases to the frequency and value comparison. All three arrays need the same length
        /// and equal elements.
        /// </summary>
        private static bool AreEqualCore(this PhaseSpectrum x, PhaseSpectrum y)
        {
            if (x is null || y is null) { return x == y; }

            var result = x.Frequencies.AreEqualCore(y.Frequencies) && x.Values.AreEqualCore(y.Values) && x.Phases.AreEqualCore(y.Phases);

            return result;
        }

        /// <summary>
        /// The rule's Value is compared by the State it holds, through the BrightnessRuleState
        /// overload, not by reference.
        /// </summary>
        private static bool AreEqualCore(this BrightnessRule x, BrightnessRule y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.Value.AreEqualCore(y.Value);

            return result;
        }

        /// <summary>
        /// One overload per state type follows, and each compares the single State property with
        /// ==.
        /// </summary>
        private static bool AreEqualCore(this BrightnessRuleState x, BrightnessRuleState y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.State == y.State;

            return result;
        }

        private static bool AreEqualCore(this HelpRule x, HelpRule y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.Value.AreEqualCore(y.Value);

            return result;
        }

        private static bool AreEqualCore(this HelpRuleState x, HelpRuleState y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.State == y.State;

            return result;
        }

        /// <summary>
        /// ProgramAssignmentRule holds an array of states, so it relies on the array overload: same
        /// length, and pairwise equal State values in the same order.
        /// </summary>
        private static bool AreEqualCore(this ProgramAssignmentRule x, ProgramAssignmentRule y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.Values.AreEqualCore(y.Values);

            return result;
        }

        private static bool AreEqualCore(this ProgramAssignmentRuleState x, ProgramAssignmentRuleState y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.State == y.State;

            return result;
        }

        private static bool AreEqualCore(this SoftGainRule x, SoftGainRule y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.Value.AreEqualCore(y.Value);

            return result;
        }

        private static bool AreEqualCore(this SoftGainRuleState x, SoftGainRuleState y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.State == y.State;

            return result;
        }

        /// <summary>
        /// AssistanceRule, GainRelaxRule and TransientNoiseReductionRule carry State directly, with
        /// no wrapped state object, so a single == decides equality.
        /// </summary>
        private static bool AreEqualCore(this AssistanceRule x, AssistanceRule y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.State == y.State;

            return result;
        }

        private static bool AreEqualCore(this GainRelaxRule x, GainRelaxRule y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.State == y.State;

            return result;
        }

        private static bool AreEqualCore(this TransientNoiseReductionRule x, TransientNoiseReductionRule y)
        {
            if (x == null && y == null) { return true; }
            if (x == null || y == null) { return false; }

            var result = x.State == y.State;

            return result;
        }

        /// <summary>
        /// Rules are matched by position, so [A, B] and [B, A] are unequal even when they hold the
        /// same rules. Null elements are passed on to the element overload, which treats two nulls
        /// as equal.
        /// </summary>
        private static bool AreEqualCore(this PersonalizationRule[] x, PersonalizationRule[] y)
        {
            if (x == null || y == null) { return x == y; }
            // Different lengths fail before any element is read, and two empty arrays are equal.
            if (x.Length != y.Length) { return false; }

            for (var i = 0; i < x.Length; i++)
            {
                if (!x[i].AreEqualCore(y[i])) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Elements are compared with !=, with no tolerance. A NaN never matches, not even itself,
        /// while 0.0 and -0.0 count as equal.
        /// </summary>
        private static bool AreEqualCore(this double[] x, double[] y)
        {
            if (x == null || y == null) { return x == y; }
            if (x.Length != y.Length) { return false; }

            for (var i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i]) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Order-sensitive, like the other array overloads. Null elements are handled by the
        /// MeasurementPointTag overload.
        /// </summary>
        private static bool AreEqualCore(this MeasurementPointTag[] x, MeasurementPointTag[] y)
        {
            if (x == null || y == null) { return x == y; }
            if (x.Length != y.Length) { return false; }

            for (var i = 0; i < x.Length; i++)
            {
                if (!x[i].AreEqualCore(y[i])) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Acoustic options must appear in the same order, so a reordered list compares unequal.
        /// </summary>
        private static bool AreEqualCore(this AcousticOption[] x, AcousticOption[] y)
        {
            if (x == null || y == null) { return x == y; }
            if (x.Length != y.Length) { return false; }

            for (var i = 0; i < x.Length; i++)
            {
                if (!x[i].AreEqualCore(y[i])) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Compares program assignment states position by position, on behalf of the
        /// ProgramAssignmentRule overload.
        /// </summary>
        private static bool AreEqualCore(this ProgramAssignmentRuleState[] x, ProgramAssignmentRuleState[] y)
        {
            if (x == null || y == null) { return x == y; }
            if (x.Length != y.Length) { return false; }

            for (var i = 0; i < x.Length; i++)
            {
                if (!x[i].AreEqualCore(y[i])) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Hashes the same fields, in the same order, as the patient equality above. Equal patients
        /// therefore give equal hashes as long as each nested hash agrees with its equality.
        /// </summary>
        private static int GetHashCodeCore(this ClinicalPatientData x)
        {
            // Null hashes to 0 here and in every other hash overload, which keeps a null array
            // apart from an empty one that hashes to 17.
            if (x == null) { return 0; }

            // unchecked makes the repeated multiplication wrap around on overflow instead of
            // throwing, even if the project enables overflow checking.
            unchecked
            {
                // Fields are mixed as hash * 23 + field, so order matters: swapping the values of
                // two fields changes the result.
                var hash = 17;

                // PERF: Determine simple properties should come first.
                hash = (hash * 23) + x.Id?.GetHashCode() ?? hash;
                hash = (hash * 23) + x.AgeInMonths.GetHashCode();
                hash = (hash * 23) + x.Audiometry.GetHashCodeCore();
                hash = (hash * 23) + x.Experience.GetHashCodeCore();
                // Since + binds tighter than ??, a null FittingRationaleId makes the whole sum
                // null, and hash keeps its old value without the * 23 step. A non-null value adds
                // its hash as usual. The Id line above and LanguageCode below work the same way.
                hash = (hash * 23) + x.FittingRationaleId?.GetHashCode() ?? hash;
                hash = (hash * 23) + x.Gender.GetHashCode();
                hash = (hash * 23) + x.MeasuredAudiograms.GetHashCodeCore();
                hash = (hash * 23) + x.PersonalizationRules.GetHashCodeCore();
                hash = (hash * 23) + x.RealEarData.GetHashCodeCore();
                hash = (hash * 23) + x.LanguageCode?.GetHashCode() ?? hash;
                hash = (hash * 23) + x.ABRCorrections.GetHashCodeCore();
                hash = (hash * 23) + x.InSituAudiometry.GetHashCodeCore();
                hash = (hash * 23) + x.IsBCAudiogramExcluded.GetHashCodeCore();
                hash = (hash * 23) + x.HasSSD.GetHashCodeCore();
                hash = (hash * 23) + x.AudibleContrastThreshold.GetHashCodeCore();
                hash = (hash * 23) + x.SelectedPersonalizationMethod.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// Mixes the three settings that the Audiometry equality compares, so equal settings give
        /// equal hashes.
        /// </summary>
        private static int GetHashCodeCore(this Audiometry x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.AudiometryMethod.GetHashCode();
                hash = (hash * 23) + x.AudiometryTransducer.GetHashCode();
                hash = (hash * 23) + x.AudiometryUnit.GetHashCode();
    
                return hash;
            }
        }

        /// <summary>
        /// Left and Right use their own GetHashCode, matching the direct == comparison in the
        /// equality overload.
        /// </summary>
        private static int GetHashCodeCore(this Sideable<ClientExperience> x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Left.GetHashCode();
                hash = (hash * 23) + x.Right.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// Each ear delegates to the AudiogramSet hash. A null ear adds 0 but still takes the * 23
        /// step, so a pair with only the left ear set generally hashes differently from one with
        /// only the right ear set.
        /// </summary>
        private static int GetHashCodeCore(this Sideable<AudiogramSet> x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Left.GetHashCodeCore();
                hash = (hash * 23) + x.Right.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this Sideable<RealEarData> x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Left.GetHashCodeCore();
                hash = (hash * 23) + x.Right.GetHashCodeCore();

                return hash;
            }
        }

        /// <summary>
        /// Unlike the equality overload, this uses is checks. A class derived from Audiogram or
        /// PhaseSpectrum hashes through that overload, and an unlisted Spectrum subtype is hashed
        /// by its base frequencies and values instead of throwing.
        /// </summary>
        private static int GetHashCodeCore(this Spectrum x)
        {
            if (x is null) { return 0; }

            // PERF: Sub-level types excluding base type should come first (otherwise all following are skipped).
            if (x is Audiogram)
            {
                return ((Audiogram)x).GetHashCodeCore();
            }
            else if (x is PhaseSpectrum)
            {
                return ((PhaseSpectrum)x).GetHashCodeCore();
            }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Frequencies.GetHashCodeCore();
                hash = (hash * 23) + x.Values.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this InSituAudiometryData x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Audiogram.GetHashCodeCore();
                hash = (hash * 23) + x.UseInSituAudiogram.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this Sideable<bool> x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                // For Left = true and Right = false: 17 * 23 + 1 = 392, then 392 * 23 + 0 = 9016.
                var hash = 17;

                hash = (hash * 23) + x.Left.GetHashCode();
                hash = (hash * 23) + x.Right.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// ModificationDate is mixed in, matching its role in equality.
        /// </summary>
        private static int GetHashCodeCore(this AudibleContrastThresholdData x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.ActValue.GetHashCode();
                hash = (hash * 23) + x.ModificationDate.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this AudiogramSet x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.ACAudiogram.GetHashCodeCore();
                hash = (hash * 23) + x.BCAudiogram.GetHashCodeCore();
                hash = (hash * 23) + x.UCLAudiogram.GetHashCodeCore();

                return hash;
            }
        }

        /// <summary>
        /// A non-null rule of none of the seven listed types, including a bare PersonalizationRule,
        /// hashes to 17. Equality, by contrast, throws for unlisted subtypes.
        /// </summary>
        private static int GetHashCodeCore(this PersonalizationRule x)
        {
            if (x is null) { return 0; }

            if (x is BrightnessRule)
            {
                return ((BrightnessRule)x).GetHashCodeCore();
            }
            else if (x is HelpRule)
            {
                return ((HelpRule)x).GetHashCodeCore();
            }
            else if (x is ProgramAssignmentRule)
            {
                return ((ProgramAssignmentRule)x).GetHashCodeCore();
            }
            else if (x is SoftGainRule)
            {
                return ((SoftGainRule)x).GetHashCodeCore();
            }
            else if (x is AssistanceRule)
            {
                return ((AssistanceRule)x).GetHashCodeCore();
            }
            else if (x is GainRelaxRule)
            {
                return ((GainRelaxRule)x).GetHashCodeCore();
            }
            else if (x is TransientNoiseReductionRule)
            {
                return ((TransientNoiseReductionRule)x).GetHashCodeCore();
            }

            return 17; // No fields to hash.
        }

        /// <summary>
        /// Covers the same twelve fields as the RealEarData equality, in the same order.
        /// </summary>
        private static int GetHashCodeCore(this RealEarData x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.DataOriginRECD.GetHashCode();
                hash = (hash * 23) + x.DataOriginREUG.GetHashCode();
                hash = (hash * 23) + x.FreeFieldAngle.GetHashCode();
                hash = (hash * 23) + x.MeasuredRECD.GetHashCodeCore();
                hash = (hash * 23) + x.MeasuredREUG.GetHashCodeCore();
                hash = (hash * 23) + x.ModificationDateRECD.GetHashCode();
                hash = (hash * 23) + x.ModificationDateREUG.GetHashCode();
                hash = (hash * 23) + x.RECDMeasurementSetup.GetHashCode();
                hash = (hash * 23) + x.Correction.GetHashCodeCore();
                hash = (hash * 23) + x.REAGModificationDate.GetHashCode();
                hash = (hash * 23) + x.RECDMeasurementAcousticsConfiguration.GetHashCodeCore();
                hash = (hash * 23) + x.VerifitMeasuredRECD.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this Sideable<Audiogram> x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Left.GetHashCodeCore();
                hash = (hash * 23) + x.Right.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this Audiogram x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Frequencies.GetHashCodeCore();
                hash = (hash * 23) + x.Values.GetHashCodeCore();
                hash = (hash * 23) + x.MeasurementPointTags.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this AcousticsConfiguration x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.AcousticOptions.GetHashCodeCore();
                hash = (hash * 23) + x.AcousticsVerified.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this VerifitRECD x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                // A null Source, Earpiece or RecdType leaves hash unchanged, because the lifted +
                // makes the sum null and ?? falls back to the previous hash.
                hash = (hash * 23) + x.Source?.GetHashCode() ?? hash;
                hash = (hash * 23) + x.Earpiece?.GetHashCode() ?? hash;
                hash = (hash * 23) + x.RecdType?.GetHashCode() ?? hash;
                hash = (hash * 23) + x.Spectrum.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this MeasurementPointTag x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Frequency.GetHashCode();
                hash = (hash * 23) + x.MeasurementTag.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this AcousticOption x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.AcousticType.GetHashCode();
                // A null Value leaves the hash as it was after AcousticType, through the same +
                // and ?? precedence.
                hash = (hash * 23) + x.Value?.GetHashCode() ?? hash;

                return hash;
            }
        }

        private static int GetHashCodeCore(this PhaseSpectrum x)
        {
            if (x is null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Frequencies.GetHashCodeCore();
                hash = (hash * 23) + x.Values.GetHashCodeCore();
                hash = (hash * 23) + x.Phases.GetHashCodeCore();

                return hash;
            }
        }

        /// <summary>
        /// Hashes the wrapped state object through its own overload, mirroring how equality
        /// compares Value.
        /// </summary>
        private static int GetHashCodeCore(this BrightnessRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Value.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this BrightnessRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.State.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this HelpRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Value.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this HelpRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.State.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// Hashes the state array in order, matching the positional comparison in equality.
        /// </summary>
        private static int GetHashCodeCore(this ProgramAssignmentRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Values.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this ProgramAssignmentRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.State.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this SoftGainRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.Value.GetHashCodeCore();

                return hash;
            }
        }

        private static int GetHashCodeCore(this SoftGainRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.State.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this AssistanceRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.State.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this GainRelaxRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.State.GetHashCode();

                return hash;
            }
        }

        private static int GetHashCodeCore(this TransientNoiseReductionRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                hash = (hash * 23) + x.State.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// Order-sensitive fold: an empty array gives 17 and a null array gives 0. For a single
        /// bare PersonalizationRule the result is 17 * 23 + 17 = 408.
        /// </summary>
        private static int GetHashCodeCore(this PersonalizationRule[] x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                foreach (var xValue in x)
                {
                    // A null element adds 0 but still shifts the hash by * 23, so nulls at
                    // different positions generally give different hashes.
                    hash = (hash * 23) + xValue.GetHashCodeCore();
                }

                return hash;
            }
        }

        /// <summary>
        /// Each element's double.GetHashCode is folded in order. An empty array gives 17, and a
        /// null array gives 0.
        /// </summary>
        private static int GetHashCodeCore(this double[] x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                foreach (var xValue in x)
                {
                    hash = (hash * 23) + xValue.GetHashCode();
                }

                return hash;
            }
        }

        /// <summary>
        /// Folds each tag's structural hash in array order, matching the positional tag comparison.
        /// </summary>
        private static int GetHashCodeCore(this MeasurementPointTag[] x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                foreach (var xValue in x)
                {
                    hash = (hash * 23) + xValue.GetHashCodeCore();
                }

                return hash;
            }
        }

        /// <summary>
        /// Folds each option's hash in order, so a reordered option list generally hashes
        /// differently.
        /// </summary>
        private static int GetHashCodeCore(this AcousticOption[] x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                foreach (var xValue in x)
                {
                    hash = (hash * 23) + xValue.GetHashCodeCore();
                }

                return hash;
            }
        }

        /// <summary>
        /// Folds each state's hash in order, for use by the ProgramAssignmentRule hash.
        /// </summary>
        private static int GetHashCodeCore(this ProgramAssignmentRuleState[] x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                var hash = 17;

                foreach (var xValue in x)
                {
                    hash = (hash * 23) + xValue.GetHashCodeCore();
                }

                return hash;
            }
        }
    }
}
