/*
 * Computes deterministic, order-sensitive integer hash codes for session data records,
 * personalization rules, named typed properties and sequences of these, as private GetHashCodeCore
 * extension overloads. Every overload returns 0 for a null argument. Otherwise it starts from a
 * seed and, for each member in a fixed order, multiplies the running value by a base and adds that
 * member's hash, letting overflow wrap. Composite overloads call GetHashCodeCore on nested members
 * and sequences, with the overload picked from each member's compile-time type, so one call
 * descends through the whole object graph. Some overloads use OffsetValue and OffsetBase as seed
 * and base; others use local constants 17 and 23.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    using System.Collections.Generic;
    // using Galmeria.Phoenix.Acoustics;
    using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
    using CoreDump;

    public static partial class SessionDataComparison
    {
        /// <summary>
        /// Folds Id, then Value. With seed S and base B, a DataPoint whose Id hashes to i and whose
        /// Value hashes to v yields S*B*B + i*B + v, wrapped to 32 bits.
        /// </summary>
        private static int GetHashCodeCore(this Galmeria.Phoenix.BusinessLogic.MemoryDataManager.DataPoint x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            // unchecked makes the repeated multiply-and-add wrap around on overflow instead of
            // throwing OverflowException when the build enables overflow checking. Long member
            // chains overflow routinely, so removing it could turn hashing into an exception.
            unchecked
            {
                // Because ?? binds more loosely than +, this reads (hashCode * OffsetBase +
                // x.Id?.GetHashCode()) ?? hashCode. A null Id makes the lifted sum null, and ??
                // restores the old hashCode, so the step neither multiplies nor adds. Example: a
                // null Id leaves the seed S as it is, while an Id hashing to 5 gives S*B + 5.
                hashCode = hashCode * OffsetBase + x.Id?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Value.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Folds six members in a fixed order, and every later step multiplies each earlier one by
        /// the base once more, so reordering these lines changes every result even for identical
        /// data. Scope, Side, ProgramId and Optional are folded unguarded; Unit and Name use the
        /// null-skipping form.
        /// </summary>
        private static int GetHashCodeCore(this HiProdRegsLocator x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Scope.GetHashCode();
                hashCode = hashCode * OffsetBase + x.Side.GetHashCode();
                hashCode = hashCode * OffsetBase + x.ProgramId.GetHashCode();
                // When Unit is null, the value left after ProgramId carries straight on to Name. A
                // locator with a null Unit therefore has one fewer multiplication by OffsetBase in
                // its result than one whose Unit is set.
                hashCode = hashCode * OffsetBase + x.Unit?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Optional.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Combines Value and Reason in that order, so instances whose Value and Reason hash alike
        /// produce the same code.
        /// </summary>
        private static int GetHashCodeCore(this IsSelectable x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Value.GetHashCode();
                hashCode = hashCode * OffsetBase + x.Reason.GetHashCode();
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this MeasurementPointTag x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                // Worked form for two members: with seed S, base B, Frequency hash f and tag hash
                // t, the result is (S*B + f)*B + t = S*B*B + f*B + t. Exchanging the two lines
                // would weight t instead of f by B.
                hashCode = hashCode * OffsetBase + x.Frequency.GetHashCode();
                hashCode = hashCode * OffsetBase + x.MeasurementTag.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// AcousticType is always folded. A null Value leaves the result at S*B +
        /// hash(AcousticType), which is the value after the first step.
        /// </summary>
        private static int GetHashCodeCore(this AcousticOption x)
        {
                if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.AcousticType.GetHashCode();
                hashCode = hashCode * OffsetBase + x.Value?.GetHashCode() ?? hashCode;
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this AutoFitSpectrumId x)
        {
            if (x == null) { return 0; }

            // Uses the same 17 and 23 as the other overloads here, written as named constants.
            // Results therefore match the other overloads' scheme member for member.
            unchecked
            {
                    const int primeNumber = 23;
                    const int seed = 17;
                    int hash = seed;
                    // Seed 17 times base 23 is 391, so after InputLevel the running value is 391 +
                    // hash(InputLevel). Each of the four later members multiplies it by 23 again
                    // before adding its own hash.
                    hash = hash * primeNumber + x.InputLevel.GetHashCode();
                    hash = hash * primeNumber + x.Side.GetHashCode();
                    hash = hash * primeNumber + x.SpectrumType.GetHashCode();
                    hash = hash * primeNumber + x.Procedure.GetHashCode();
                    hash = hash * primeNumber + x.InputLevelValue.GetHashCode();

                    return hash;
            }
        }

        /// <summary>
        /// Folds Id, IsSelected and Key. Id and Key use the null-skipping form, so an Answer with
        /// both null hashes as S*B + hash(IsSelected), the same as folding IsSelected alone.
        /// </summary>
        private static int GetHashCodeCore(this Answer x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Id?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.IsSelected.GetHashCode();
                hashCode = hashCode * OffsetBase + x.Key?.GetHashCode() ?? hashCode;
            }

            return hashCode;
        }

        /// <summary>
        /// Each of the three members is hashed by the overload chosen from its declared type.
        /// Unlike the ?. form, the nested result is added even when it is 0, so the multiply by 23
        /// still happens and Frequencies, Values and Phases keep distinct positions.
        /// </summary>
        private static int GetHashCodeCore(this PhaseSpectrum x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                    const int primeNumber = 23;
                    const int seed = 17;
                    int hash = seed;
                    hash = hash * primeNumber + GetHashCodeCore(x.Frequencies);
                    hash = hash * primeNumber + GetHashCodeCore(x.Values);
                    hash = hash * primeNumber + GetHashCodeCore(x.Phases);

                    return hash;
            }
        }

        private static int GetHashCodeCore(this ConversationActivityConsent x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                    const int primeNumber = 23;
                    const int seed = 17;
                    int hash = seed;
                    hash = hash * primeNumber + x.ConsentGiven.GetHashCode();
                    hash = hash * primeNumber + x.ConsentChanged.GetHashCode();
                    hash = hash * primeNumber + x.ConsentGiven.GetHashCode();
                    hash = hash * primeNumber + x.ConsentChanged.GetHashCode();

                    return hash;
            }
        }

        /// <summary>
        /// Only ConnectScenario contributes, so sessions that share it hash alike. The result is
        /// 17*23 + h = 391 + h. For a scenario hashing to 0 it is 391, which stays distinct from
        /// the 0 returned for null.
        /// </summary>
        private static int GetHashCodeCore(this ConnectSession x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.ConnectScenario.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// ConversationTracking goes through its own overload first, and its result is added as it
        /// is. That result is then multiplied by 23 before SessionStartDate is folded in directly.
        /// </summary>
        private static int GetHashCodeCore(this ConversationTrackingDataObject x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + GetHashCodeCore(x.ConversationTracking);
                hash = hash * primeNumber + x.SessionStartDate.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Three of the four members use the null-skipping form, with IdOfLastCoreDumpOnHi folded
        /// unguarded between them. Which members are null therefore changes how many times the
        /// earlier contributions are multiplied.
        /// </summary>
        private static int GetHashCodeCore(this CoreDumpInstrumentInfo x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.SerialNumber?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.IdOfLastCoreDumpOnHi.GetHashCode();
                hashCode = hashCode * OffsetBase + x.HIIDInterfaceVersion?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.ReleasePackageVersion?.GetHashCode() ?? hashCode;
            }

            return hashCode;
        }

        /// <summary>
        /// StatusMessage is null-skipped, but the nested instrument info is always added through
        /// its overload in the last step. An absent info object still multiplies the running value
        /// by OffsetBase and then adds whatever that overload returns.
        /// </summary>
        private static int GetHashCodeCore(this CoreDumpReadingStatus x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Status.GetHashCode();
                hashCode = hashCode * OffsetBase + x.StatusMessage?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.CoreDumpInstrumentInfo);
            }

            return hashCode;
        }

        /// <summary>
        /// The three limits are combined only through nested overloads, in the order original,
        /// modified, predicted. With nested hashes a, b and c, the result is 17*23^3 + a*23^2 +
        /// b*23 + c = 206839 + 529a + 23b + c, wrapped to 32 bits.
        /// </summary>
        private static int GetHashCodeCore(this FeedbackLimitHIData x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + GetHashCodeCore(x.MeasuredLimitOriginal);
                hash = hash * primeNumber + GetHashCodeCore(x.MeasuredLimitModified);
                hash = hash * primeNumber + GetHashCodeCore(x.PredictedLimit);
                return hash;
            }
        }

        /// <summary>
        /// Five scalar members are folded directly before GainOriginal. GainOriginal is hashed last
        /// through its own overload, so it is the only member not multiplied by 23 afterwards.
        /// </summary>
        private static int GetHashCodeCore(this FeedbackLimitProgramData x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.ModifierStrategy.GetHashCode();
                hash = hash * primeNumber + x.IsModifying.GetHashCode();
                hash = hash * primeNumber + x.ModifierStateMin.GetHashCode();
                hash = hash * primeNumber + x.ModifierStateMax.GetHashCode();
                hash = hash * primeNumber + x.ModifierState.GetHashCode();
                hash = hash * primeNumber + GetHashCodeCore(x.GainOriginal);
                return hash;
            }
        }

        /// <summary>
        /// Mixes both combining styles: MeasuredLimit always adds its nested result, while a null
        /// MeasurementQuality skips its step entirely. MeasurementAccepted and the timestamp are
        /// folded unguarded after them.
        /// </summary>
        private static int GetHashCodeCore(this FeedbackMeasurementHIData x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.MeasuredLimit);
                hashCode = hashCode * OffsetBase + x.MeasurementQuality?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.MeasurementAccepted.GetHashCode();
                hashCode = hashCode * OffsetBase + x.LastAcceptedMeasurementTimestamp.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Uses only DifferentSerialNumber, so the result is 391 plus whatever its nested overload
        /// returns.
        /// </summary>
        private static int GetHashCodeCore(this PreviousSessionData x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + GetHashCodeCore(x.DifferentSerialNumber);
                return hash;
            }
        }

        /// <summary>
        /// IsGainManuallyChanged is folded directly, then VerifitDeltaGain through its overload.
        /// With flag and delta hashes g and d, the result is 17*23*23 + 23g + d = 8993 + 23g + d.
        /// </summary>
        private static int GetHashCodeCore(this VerifitTemporaryData x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.IsGainManuallyChanged.GetHashCode();
                hash = hash * primeNumber + GetHashCodeCore(x.VerifitDeltaGain);
                return hash;
            }
        }

        /// <summary>
        /// Folds only Value through its nested overload, so the result is 17*23 + v = 391 + v.
        /// HelpRule and SoftGainRule below are built the same way.
        /// </summary>
        private static int GetHashCodeCore(this BrightnessRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + GetHashCodeCore(x.Value);
                return hash;
            }
        }

        /// <summary>
        /// Folds only State: 391 + hash(State). The HelpRuleState, ProgramAssignmentRuleState and
        /// SoftGainRuleState overloads have the same shape, and the type itself is not folded. Two
        /// different state types whose State hashes alike therefore get equal codes.
        /// </summary>
        private static int GetHashCodeCore(this BrightnessRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.State.GetHashCode();
                return hash;
            }
        }

        private static int GetHashCodeCore(this HelpRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + GetHashCodeCore(x.Value);
                return hash;
            }
        }

        private static int GetHashCodeCore(this HelpRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.State.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// The result is 391 plus the nested hash of Values, produced by the overload matching that
        /// member's declared type.
        /// </summary>
        private static int GetHashCodeCore(this ProgramAssignmentRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + GetHashCodeCore(x.Values);
                return hash;
            }
        }

        private static int GetHashCodeCore(this ProgramAssignmentRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.State.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Same shape as BrightnessRule: 391 plus the nested hash of Value. A SoftGainRule and a
        /// BrightnessRule whose nested values hash alike therefore collide, because the rule kind
        /// is not part of the hash.
        /// </summary>
        private static int GetHashCodeCore(this SoftGainRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + GetHashCodeCore(x.Value);
                return hash;
            }
        }

        private static int GetHashCodeCore(this SoftGainRuleState x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.State.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Folds twelve nested members in a fixed order. Each step multiplies by 23, so the seed
        /// ends up weighted by 23^12 and ReugDate by 23^11, far beyond int range. The result
        /// therefore depends on wrapping, and only PreviousAfterAdjustment is added without a later
        /// multiplication.
        /// </summary>
        private static int GetHashCodeCore(this AutoFitGraphData x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                    const int primeNumber = 23;
                    const int seed = 17;
                    int hash = seed;
                    hash = hash * primeNumber + GetHashCodeCore(x.ReugDate);
                    hash = hash * primeNumber + GetHashCodeCore(x.ReagPostDate);
                    hash = hash * primeNumber + GetHashCodeCore(x.ReagManualDate);
                    hash = hash * primeNumber + GetHashCodeCore(x.ReugInitial);
                    hash = hash * primeNumber + GetHashCodeCore(x.TubeCalibration);
                    hash = hash * primeNumber + GetHashCodeCore(x.Unaided);
                    hash = hash * primeNumber + GetHashCodeCore(x.BeforeAdjustment);
                    hash = hash * primeNumber + GetHashCodeCore(x.AfterAdjustment);
                    hash = hash * primeNumber + GetHashCodeCore(x.Manual);
                    hash = hash * primeNumber + GetHashCodeCore(x.SiiMeasurement);
                    hash = hash * primeNumber + GetHashCodeCore(x.RemTargets);
                    hash = hash * primeNumber + GetHashCodeCore(x.PreviousAfterAdjustment);

                    return hash;
            }
        }

        /// <summary>
        /// Folds Left, then Right, both unguarded. Swapping the sides gives S*B*B + r*B + l instead
        /// of S*B*B + l*B + r, so a pair and its mirror image usually hash differently.
        /// </summary>
        private static int GetHashCodeCore(this Galmeria.Phoenix.Sideable<System.DateTime> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Left.GetHashCode();
                hashCode = hashCode * OffsetBase + x.Right.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Each side's spectrum goes through its own overload and is always added, so a missing
        /// side still occupies its position in the combination.
        /// </summary>
        private static int GetHashCodeCore(this Galmeria.Phoenix.Sideable<Galmeria.Phoenix.Spectrum> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Left);
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Right);
            }

            return hashCode;
        }

        /// <summary>
        /// NotificationLanguage and OffsetLevel are null-skipped, and IsSpokenEnabled is always
        /// folded last. With both nullable members null, the result is S*B + hash(IsSpokenEnabled).
        /// </summary>
        private static int GetHashCodeCore(this SpokenNotificationSettingsData x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.NotificationLanguage?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.OffsetLevel?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.IsSpokenEnabled.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Folds only State, giving 391 + hash(State). GainRelaxRule and
        /// TransientNoiseReductionRule below follow the same shape, as do the rule-state overloads
        /// above, so these types collide whenever their State values hash alike.
        /// </summary>
        private static int GetHashCodeCore(this AssistanceRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.State.GetHashCode();
                return hash;
            }
        }

        private static int GetHashCodeCore(this GainRelaxRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.State.GetHashCode();
                return hash;
            }
        }

        private static int GetHashCodeCore(this TransientNoiseReductionRule x)
        {
            if (x == null) { return 0; }

            unchecked
            {
                const int primeNumber = 23;
                const int seed = 17;
                int hash = seed;
                hash = hash * primeNumber + x.State.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Every typed property overload from here on folds Name first with the null-skipping form,
        /// then Value. A property with a null Name therefore hashes as S*B + hash(Value), exactly
        /// as if Value were its only member.
        /// </summary>
        private static int GetHashCodeCore(this Galmeria.Phoenix.BooleanProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Value.GetHashCode();
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.DateTimeProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Value.GetHashCode();
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.DoubleProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Value.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// The property kind itself is not folded. A DoubleProperty and an IntProperty whose names
        /// match and whose values hash alike get the same code.
        /// </summary>
        private static int GetHashCodeCore(this Galmeria.Phoenix.IntProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Value.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// The matrix value is hashed by the overload for its declared type, and that nested result
        /// is added even when it is 0, whereas a null Name skips its step entirely.
        /// </summary>
        private static int GetHashCodeCore(this Galmeria.Phoenix.MatrixDoubleProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Value);
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.MatrixIntProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Value);
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.SpectrumProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Value);
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.UIntProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Value.GetHashCode();
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.VectorDoubleProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Value);
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.VectorIntProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Value);
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this Galmeria.Phoenix.VectorStringProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + GetHashCodeCore(x.Value);
            }

            return hashCode;
        }

        /// <summary>
        /// Value and ValueForXml are both null-skipped, so a version with only one of them set
        /// hashes as if that one were the only member after Name.
        /// </summary>
        private static int GetHashCodeCore(this Galmeria.Phoenix.VersionProperty x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.Value?.GetHashCode() ?? hashCode;
                hashCode = hashCode * OffsetBase + x.ValueForXml?.GetHashCode() ?? hashCode;
            }

            return hashCode;
        }

        /// <summary>
        /// Every sequence overload here shares one shape: null gives 0, and an empty sequence gives
        /// the seed OffsetValue. Each element, in enumeration order, multiplies the running value
        /// by OffsetBase before its hash is added. Order matters, so [a, b] and [b, a] usually
        /// differ, and a lazily evaluated sequence is re-enumerated on every call.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<Galmeria.Phoenix.Sideable<MemorySession>> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // item is typed Sideable<MemorySession>, so the overload for that type is the
                    // one called for each element. Its result is always added, so every element,
                    // absent or not, costs one multiplication.
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<ProdRegsUnit> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<PediatricAgeGroup> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<GenericDataValue> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        /// <summary>
        /// byte.GetHashCode returns the byte's value, so [1, 2] hashes to (S*B + 1)*B + 2 = S*B*B +
        /// B + 2.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<byte> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + item.GetHashCode();
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<PersonalizationRule> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // Overload resolution uses the static element type PersonalizationRule, not
                    // the runtime type of each rule, so every element goes through the overload
                    // declared for PersonalizationRule.
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<ClientConsentBase> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // As with the rule list, each element is passed through the overload for its
                    // static type ClientConsentBase, whatever concrete consent class it is at
                    // runtime.
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<QuestionnaireElement> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<BatteryReplacement> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<string> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // A null string leaves the running value unchanged, so ["a", null], [null,
                    // "a"] and ["a"] all hash alike. String hash codes can be randomized per
                    // process on .NET Core, so codes from string sequences are comparable only
                    // within one process.
                    hashCode = hashCode * OffsetBase + item?.GetHashCode() ?? hashCode;
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<BlePairedDevice> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<uint> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // uint.GetHashCode returns the value's bits as an int, so elements above
                    // int.MaxValue add negative amounts. The wrapped result is still well defined.
                    hashCode = hashCode * OffsetBase + item.GetHashCode();
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<double> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // For a three-element sequence, the seed is multiplied by OffsetBase three
                    // times: ((S*B + d0)*B + d1)*B + d2 = S*B^3 + d0*B^2 + d1*B + d2.
                    hashCode = hashCode * OffsetBase + item.GetHashCode();
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<ProgramGainsBlocked> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<Galmeria.Phoenix.EusEntry> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<SoundEqualizerData> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<VerifitMeasurementResult> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<WorksheetNeed> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<Galmeria.Phoenix.PropertyBase> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // Each element is hashed through the overload for the static type
                    // PropertyBase. The typed property overloads above, such as BooleanProperty or
                    // VectorStringProperty, are not chosen by this loop, because overload
                    // resolution does not consider the runtime type.
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<ProgramSetup> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        /// <summary>
        /// Element order is part of the hash, so two collections holding the same logging programs
        /// in different orders generally hash differently.
        /// </summary>
        private static int GetHashCodeCore(this IEnumerable<Galmeria.Phoenix.BusinessLogic.MemoryDataManager.LoggingProgram> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<Galmeria.Phoenix.BusinessLogic.MemoryDataManager.Summary> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<Galmeria.Phoenix.BusinessLogic.MemoryDataManager.VolumeControlLogging> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<DoubleProdRegs> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCodeCore(this IEnumerable<MatrixDoubleProdRegs> x)
        {
            if (x == null) { return 0; }

            int hashCode = OffsetValue;
            unchecked
            {
                foreach (var item in x)
                {
                    // As in every sequence overload here, an empty sequence returns OffsetValue
                    // unchanged, which differs from the 0 returned for a null sequence whenever
                    // OffsetValue is not 0.
                    hashCode = hashCode * OffsetBase + GetHashCodeCore(item);
                }
            }

            return hashCode;
        }
    }
}
