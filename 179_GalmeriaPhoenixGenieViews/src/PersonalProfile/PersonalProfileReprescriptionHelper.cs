/*
 * Decides which represcription cases have lost their reason after the user edited the personal
 * profile, by comparing the memento's snapshot with the current clinical data.
 * ClearInvalidReprescriptionCases runs two passes: first over causes tied to the basic profile,
 * then over causes tied to the personalization method. In each pass a cause is dropped only when
 * the represcription module's TryClearReprescriptionCause returns true. Initialize must be given a
 * memento holding a snapshot before any clearing, because the initial profile copy and the
 * changed-field list come from it.
 */
namespace Galmeria.Phoenix.GenieViews.PersonalProfile;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI.Support;

internal sealed class PersonalProfileReprescriptionHelper
{
    /// <summary>
    /// 216 months; ages at or above this count as adult in the checks below.
    /// </summary>
    private const int AdultAgeInMonths = 18 * 12;

    private readonly Lazy<IReprescriptionModule> represcriptionModule;
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;

    /// <summary>
    /// Set by Initialize and null until then, so calling ClearInvalidReprescriptionCases first
    /// throws.
    /// </summary>
    private PersonalProfileMemento initialPersonalProfileMemento = null!;

    /// <summary>
    /// Causes checked in the first pass, in this order.
    /// </summary>
    private readonly ICollection<ReprescriptionCause> basicPersonalProfileRelatedCauses = new[]
    {
        ReprescriptionCause.PersonalGender, ReprescriptionCause.PersonalLanguageChange, ReprescriptionCause.PersonalTwoSidedUse, ReprescriptionCause.PersonalChild, ReprescriptionCause.PersonalChildDetermination
    };

    /// <summary>
    /// Causes checked in the second pass, in this order. The activation causes look for the AUD and
    /// ACT causes in the case list as it stood before this pass, so the order does not change their
    /// outcome.
    /// </summary>
    private readonly ICollection<ReprescriptionCause> personalizationMethodRelatedCauses = new[]
    {
        ReprescriptionCause.PersonalActivatedAud, ReprescriptionCause.PersonalActValueChange, ReprescriptionCause.PersonalActiveListeningDeactivation, ReprescriptionCause.PersonalActiveListeningActivation
    };

    public PersonalProfileReprescriptionHelper(Lazy<IReprescriptionModule> represcriptionModule, Lazy<IClinicalDataManager> clinicalDataManager)
    {
        this.represcriptionModule = represcriptionModule;
        this.clinicalDataManager = clinicalDataManager;
    }

    public void Initialize(PersonalProfileMemento personalProfileMemento)
    {
        this.initialPersonalProfileMemento = personalProfileMemento;
    }

    /// <summary>
    /// Returns the cases still valid and, through the out parameter, the cases removed. An empty
    /// input is returned as it is, with an empty cleared collection.
    /// </summary>
    public ReprescriptionCase[] ClearInvalidReprescriptionCases(string fittingSessionId, ReprescriptionCase[] represcriptionCases,
        out ICollection<ReprescriptionCase> clearedReprescriptionCases)
    {
        if (!represcriptionCases.Any())
        {
            clearedReprescriptionCases = Array.Empty<ReprescriptionCase>();
            return represcriptionCases;
        }

        var initialPersonalProfile = this.initialPersonalProfileMemento.GetCopyOfBasicPersonalProfile();
        var currentPersonalProfile = this.clinicalDataManager.Value.GetBasicPersonalProfile(fittingSessionId);

        // ToList runs the filter, and so each module call, once per cause. Left deferred, every
        // Contains check inside Clear would re-enumerate it and repeat the
        // TryClearReprescriptionCause calls.
        var basicCausesToRemove = this.basicPersonalProfileRelatedCauses
            .Where(cause => this.TryClearBasicPersonalProfileRelatedCause(initialPersonalProfile, currentPersonalProfile, represcriptionCases, cause))
            .ToList();

        (represcriptionCases, var clearedCases) = Clear(represcriptionCases, basicCausesToRemove);
        // If the first pass removed every case, there is nothing left for the second pass to
        // check.
        if (!represcriptionCases.Any())
        {
            clearedReprescriptionCases = clearedCases;
            return represcriptionCases;
        }

        // Copied into a List because an array cannot be added to, and the second pass appends its
        // removals here.
        clearedReprescriptionCases = clearedCases.ToList();

        var changedPersonalDataFields = this.initialPersonalProfileMemento.GetChangedPersonalDataFields(fittingSessionId);
        var currentPersonalizationMethod = this.clinicalDataManager.Value.GetSelectedPersonalizationMethod(fittingSessionId);

        // Second-pass causes are appended to the first-pass list, and Clear runs on the already
        // reduced cases. The resulting clearedCases therefore holds only the cases removed in this
        // pass.
        basicCausesToRemove.AddRange(this.personalizationMethodRelatedCauses
            .Where(cause => this.TryClearPersonalizationMethodRelatedCause(initialPersonalProfile, currentPersonalProfile, currentPersonalizationMethod,
                changedPersonalDataFields, represcriptionCases, cause)));

        (represcriptionCases, clearedCases) = Clear(represcriptionCases, basicCausesToRemove);

        foreach (var @case in clearedCases)
        {
            clearedReprescriptionCases.Add(@case);
        }

        return represcriptionCases;
    }

    /// <summary>
    /// Returns true only when the cause is present, its condition holds and the module agrees to
    /// clear it; that result decides whether matching cases are dropped.
    /// </summary>
    private bool TryClearBasicPersonalProfileRelatedCause(BasicPersonalProfile initialPersonalProfile, BasicPersonalProfile currentPersonalProfile,
        IEnumerable<ReprescriptionCase> represcriptionCases, ReprescriptionCause causeToRemove)
    {
        // A cause with no matching case is skipped without calling the module.
        if (!HasReprescriptionCause(represcriptionCases, causeToRemove))
        {
            return false;
        }

        switch (causeToRemove)
        {
            case ReprescriptionCause.PersonalGender:
                if (initialPersonalProfile.Gender == currentPersonalProfile.Gender)
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            case ReprescriptionCause.PersonalLanguageChange:
            {
                // Only a switch into or out of "ja" keeps the cause. For example, "en" to "de" or
                // no change clears it, while "en" to "ja" keeps it.
                var isFromJapanese = initialPersonalProfile.LanguageCode == "ja" && currentPersonalProfile.LanguageCode != "ja";
                var isToJapanese = initialPersonalProfile.LanguageCode != "ja" && currentPersonalProfile.LanguageCode == "ja";
                if (isFromJapanese || isToJapanese)
                {
                    return false;
                }

                return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
            }
            case ReprescriptionCause.PersonalTwoSidedUse:
                // Cleared only when the experience value matches on both sides.
                if (StrictSides.Both.All(side =>
                    initialPersonalProfile.Experience.Value(side) == currentPersonalProfile.Experience.Value(side)))
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            case ReprescriptionCause.PersonalChild:
                // Cleared when the client was already adult at the snapshot or the age went down.
                // For example, 120 months to 100 clears it, while 120 to 130 keeps it.
                var initialAgeInMonths = initialPersonalProfile.AgeInMonths;
                if (initialAgeInMonths >= AdultAgeInMonths)
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                if (currentPersonalProfile.AgeInMonths < initialAgeInMonths)
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            case ReprescriptionCause.PersonalChildDetermination:
            case ReprescriptionCause.PersonalChildManualUpdate:
                // Child-specific causes are cleared once the current age reaches 216 months.
                if (currentPersonalProfile.AgeInMonths >= AdultAgeInMonths)
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            case ReprescriptionCause.PersonalActivatedAud:
            case ReprescriptionCause.PersonalActValueChange:
            case ReprescriptionCause.PersonalActiveListeningActivation:
            case ReprescriptionCause.PersonalActiveListeningDeactivation:
                // These causes are cleared for clients under 216 months.
                if (currentPersonalProfile.AgeInMonths < AdultAgeInMonths)
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            default:
                // Any cause not handled above throws instead of being kept silently.
                throw new ArgumentOutOfRangeException(nameof(causeToRemove), causeToRemove, null);
        }

        return false;
    }

    /// <summary>
    /// Same contract as the basic-profile variant, but the conditions use the current
    /// personalization method and the fields the memento reports as changed.
    /// </summary>
    private bool TryClearPersonalizationMethodRelatedCause(BasicPersonalProfile initialPersonalProfile, BasicPersonalProfile currentPersonalProfile,
        PersonalizationMethod currentPersonalizationMethod, ICollection<PersonalDataField> changedPersonalDataFields,
        ICollection<ReprescriptionCase> represcriptionCases, ReprescriptionCause causeToRemove)
    {
        if (!HasReprescriptionCause(represcriptionCases, causeToRemove))
        {
            return false;
        }

        switch (causeToRemove)
        {
            case ReprescriptionCause.PersonalActiveListeningActivation:
                // Cleared when the method is unchanged or PersonalActivatedAud is among the cases.
                // The list is the one from before this pass, so this holds even if that cause was
                // cleared just before.
                if (!changedPersonalDataFields.Contains(PersonalDataField.PersonalizationMethod))
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                if (HasReprescriptionCause(represcriptionCases, ReprescriptionCause.PersonalActivatedAud))
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            case ReprescriptionCause.PersonalActiveListeningDeactivation:
                // Same rule as activation, paired with PersonalActValueChange.
                if (!changedPersonalDataFields.Contains(PersonalDataField.PersonalizationMethod))
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                if (HasReprescriptionCause(represcriptionCases, ReprescriptionCause.PersonalActValueChange))
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            case ReprescriptionCause.PersonalActivatedAud:
                // Kept only for the Questionnaire method, and then only if the questionnaire or
                // the age changed.
                if (currentPersonalizationMethod != PersonalizationMethod.Questionnaire)
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                if (!changedPersonalDataFields.Contains(PersonalDataField.Questionnaire) &&
                    initialPersonalProfile.AgeInMonths == currentPersonalProfile.AgeInMonths)
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(causeToRemove);
                }

                break;
            case ReprescriptionCause.PersonalActValueChange:
                // Kept only when the method is Ple and the ACT value changed; otherwise cleared.
                if (currentPersonalizationMethod != PersonalizationMethod.Ple ||
                    !changedPersonalDataFields.Contains(PersonalDataField.ActValue))
                {
                    return this.represcriptionModule.Value.TryClearReprescriptionCause(ReprescriptionCause.PersonalActValueChange);
                }

                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(causeToRemove), causeToRemove, null);
        }

        return false;
    }

    private static bool HasReprescriptionCause(IEnumerable<ReprescriptionCase> represcriptionCases, ReprescriptionCause represcriptionCause)
    {
        return represcriptionCases.Any(@case => @case.Cause == represcriptionCause);
    }

    /// <summary>
    /// Splits cases into those whose cause is not listed and those whose cause is, each in input
    /// order. Example: causes [Gender] on cases [Gender, Child] gives ([Child], [Gender]).
    /// </summary>
    internal static (ReprescriptionCase[] Remaining, ReprescriptionCase[] Cleared) Clear(ReprescriptionCase[] cases,
        IEnumerable<ReprescriptionCause> causesToRemove)
    {
        return (cases.Where(@case => !causesToRemove.Contains(@case.Cause)).ToArray(),
            cases.Where(@case => causesToRemove.Contains(@case.Cause)).ToArray());
    }
}
