/*
 * Keeps a snapshot of a client's personal data so later edits can be detected and rolled back.
 * CreateSnapshot starts a temporary session from the source session and reads the profile,
 * questionnaires, audible contrast threshold value and personalization method from it.
 * PersonalDataChanged and GetChangedPersonalDataFields compare those stored values with a live
 * session. Restore copies the temporary session's data over a target session, and Cleanup closes
 * the temporary session. The comparisons dereference the stored questionnaires and profile, so
 * CreateSnapshot must run first. The temporary session stays open until another CreateSnapshot
 * replaces it or Cleanup closes it.
 */
namespace Galmeria.Phoenix.GenieViews.PersonalProfile;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI.Support;

public class PersonalProfileMemento
{
    /// <summary>
    /// Each manager is read through .Value only inside methods, so it is resolved on first use and
    /// not at construction.
    /// </summary>
    private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
    private readonly Lazy<IClinicalDataManager> clinicalDataManager;
    private readonly Lazy<IQuestionnairesManager> questionnairesManager;

    /// <summary>
    /// Captured by CreateSnapshot and used as the baseline by the change checks; they stay null or
    /// default until a snapshot is taken.
    /// </summary>
    private BasicPersonalProfile? initialProfile;
    private QuestionnaireElement[]? initialQuestionnaires;
    private PersonalizationMethod initialPersonalizationMethod;
    private double? initialAudibleContrastThresholdValue;

    /// <summary>
    /// The temporary session holding the snapshot. It is null before the first snapshot and after
    /// Cleanup, and then Restore does nothing.
    /// </summary>
    private TemporarySessionId? temporarySessionId;

    public PersonalProfileMemento(
        Lazy<ITemporarySessionManager> temporarySessionManager,
        Lazy<IClinicalDataManager> clinicalDataManager,
        Lazy<IQuestionnairesManager> questionnairesManager)
    {
        this.temporarySessionManager = temporarySessionManager;
        this.clinicalDataManager = clinicalDataManager;
        this.questionnairesManager = questionnairesManager;
    }

    public void CreateSnapshot(string sourceSessionId)
    {
        // The previous session is closed first, so repeated snapshots leave at most one temporary
        // session open per memento.
        if (temporarySessionId != null)
        {
            temporarySessionManager.Value.CloseTemporarySession(temporarySessionId);
        }

        temporarySessionId = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.PersonalMemento, false, sourceSessionId);

        // The values are read from the temporary session rather than the source, so the baseline
        // matches the data Restore would copy back.
        initialProfile = clinicalDataManager.Value.GetBasicPersonalProfile(temporarySessionId.SessionId);
        initialQuestionnaires = questionnairesManager.Value.GetQuestionnaires(temporarySessionId.SessionId);
        initialAudibleContrastThresholdValue = clinicalDataManager.Value.GetAudibleContrastThresholdValue(temporarySessionId.SessionId);
        initialPersonalizationMethod = clinicalDataManager.Value.GetSelectedPersonalizationMethod(temporarySessionId.SessionId);
    }

    public void Restore(string? targetSessionId)
    {
        if (temporarySessionId != null)
        {
            // Copies the temporary session's data into the target session. With no snapshot, the
            // call is skipped without error.
            temporarySessionManager.Value.CopyData(temporarySessionId.SessionId, targetSessionId);
        }
    }

    /// <summary>
    /// Returns at the first difference found, checking in this order: profile, ACT value,
    /// personalization method, questionnaires. It needs CreateSnapshot to have run, because
    /// initialQuestionnaires is dereferenced with the null-forgiving operator.
    /// </summary>
    public bool PersonalDataChanged(string sessionId)
    {
        var currentProfile = this.clinicalDataManager.Value.GetBasicPersonalProfile(sessionId);

        if (!ProfileEqualityHelper.MainProfileEqual(currentProfile, this.initialProfile))
        {
            return true;
        }

        // The value is compared with Equals and no tolerance, so any difference in the stored
        // value counts as a change.
        if (!clinicalDataManager.Value.GetAudibleContrastThresholdValue(sessionId).Equals(initialAudibleContrastThresholdValue))
        {
            return true;
        }

        if (clinicalDataManager.Value.GetSelectedPersonalizationMethod(sessionId) != initialPersonalizationMethod)
        {
            return true;
        }

        var currentQuestionnaire = questionnairesManager.Value.GetQuestionnaires(sessionId);

        // First gate: the counts must match, and every snapshot questionnaire must have a current
        // element with the same Id and Key, in any position. Failing it falls through to the final
        // return true.
        if (currentQuestionnaire.Length == initialQuestionnaires!.Length && initialQuestionnaires!.All(q
                                                                            => currentQuestionnaire.Any(
                                                                                c => c.Id == q.Id && c.Key == q.Key)))
        {
            // This is a deep comparison down to the answers, pairing elements by index. So the
            // same questionnaires in another order also count as a change.
            if (!ProfileEqualityHelper.Equals(currentQuestionnaire, initialQuestionnaires))
            {
                return true;
            }

            if (initialQuestionnaires!.Count(c => c.Questions is { Length: > 0 }) > 0 &&
                currentProfile.LanguageCode != this.initialProfile!.LanguageCode)
            {
                return true;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Lists every changed area instead of stopping at the first one; an empty list means nothing
    /// changed. Questionnaires are null-checked here, so a null on either side does not throw.
    /// </summary>
    public ICollection<PersonalDataField> GetChangedPersonalDataFields(string sessionId)
    {
        var result = new List<PersonalDataField>();

        if (!ProfileEqualityHelper.MainProfileEqual(clinicalDataManager.Value.GetBasicPersonalProfile(sessionId), this.initialProfile))
        {
            result.Add(PersonalDataField.BasicPersonalProfile);
        }

        var audibleContrastThresholdValue = clinicalDataManager.Value.GetAudibleContrastThresholdValue(sessionId);
        if (!audibleContrastThresholdValue.Equals(initialAudibleContrastThresholdValue))
        {
            result.Add(PersonalDataField.ActValue);
        }

        if (clinicalDataManager.Value.GetSelectedPersonalizationMethod(sessionId) != initialPersonalizationMethod)
        {
            result.Add(PersonalDataField.PersonalizationMethod);
        }

        var currentQuestionnaire = questionnairesManager.Value.GetQuestionnaires(sessionId);

        // Exactly one side being null counts as a change; both null counts as unchanged.
        if ((initialQuestionnaires == null && currentQuestionnaire != null) ||
            (initialQuestionnaires != null && currentQuestionnaire == null))
        {
            result.Add(PersonalDataField.Questionnaire);
        }
        else if (initialQuestionnaires != null && currentQuestionnaire != null)
        {
            if (currentQuestionnaire.Length != initialQuestionnaires.Length ||
                !ProfileEqualityHelper.Equals(currentQuestionnaire, initialQuestionnaires))
            {
                result.Add(PersonalDataField.Questionnaire);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns null when no snapshot exists. Experience gets a new Sideable, so a caller changing
    /// Left or Right does not alter the snapshot; the other members are assigned as they are.
    /// </summary>
    public BasicPersonalProfile GetCopyOfBasicPersonalProfile()
    {
        if (this.initialProfile == null)
        {
            return null!;
        }

        return new BasicPersonalProfile()
        {
            Experience = this.initialProfile.Experience == null ? null : new Sideable<ClientExperience>()
            {
                Left = this.initialProfile.Experience.Left,
                Right = this.initialProfile.Experience.Right
            },
            Gender = this.initialProfile.Gender,
            FittingRationale = this.initialProfile.FittingRationale,
            LanguageCategory = this.initialProfile.LanguageCategory,
            LanguageCode = this.initialProfile.LanguageCode,
            AgeInMonths = this.initialProfile.AgeInMonths,
        };
    }

    public void Cleanup()
    {
        if (this.temporarySessionId != null)
        {
            temporarySessionManager.Value.CloseTemporarySession(this.temporarySessionId);
            // Nulling the id after closing keeps a later CreateSnapshot from closing the same
            // session again and turns Restore into a no-op.
            this.temporarySessionId = null;
        }
    }

    /// <summary>
    /// Field-by-field comparers for the snapshot. Each treats null against non-null as different
    /// and two nulls as equal.
    /// </summary>
    private static class ProfileEqualityHelper
    {
        /// <summary>
        /// Compares only age, gender, language code and both experience sides; FittingRationale and
        /// LanguageCategory do not affect the result.
        /// </summary>
        public static bool MainProfileEqual(BasicPersonalProfile? source, BasicPersonalProfile? target)
        {   // values handler as value types and not sides for readability
            if (source == null && target != null)
            {
                return false;
            }

            if (source != null && target == null)
            {
                return false;
            }

            if (source != null)
            {
                if (source.AgeInMonths != target!.AgeInMonths)
                {
                    return false;
                }

                if (source.Gender != target.Gender)
                {
                    return false;
                }

                if (!string.Equals(source.LanguageCode, target.LanguageCode))
                {
                    return false;
                }

                if (source.Experience == null && target.Experience != null)
                {
                    return false;
                }

                if (source.Experience != null && target.Experience == null)
                {
                    return false;
                }

                if (source.Experience != null && target.Experience != null)
                {
                    if (source.Experience.Left != target.Experience.Left)
                    {
                        return false;
                    }

                    if (source.Experience.Right != target.Experience.Right)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the arrays pairwise by index, Key and Id first and then their questions.
        /// Example: [A,B] against [B,A] returns false at index 0 when A and B differ in Key or Id.
        /// </summary>
        public static bool Equals(QuestionnaireElement[]? source, QuestionnaireElement[]? target)
        {
            if (source is null && target is not null)
            {
                return false;
            }

            if (source is not null && target is null)
            {
                return false;
            }

            if (source is not null)
            {
                if (source.Length != target!.Length)
                {
                    return false;
                }

                for (var i = 0; i < source.Length; i++)
                {
                    var sourceQuestionnaire = source[i];
                    var targetQuestionnaire = target[i];

                    if (sourceQuestionnaire.Key != targetQuestionnaire.Key)
                    {
                        return false;
                    }

                    if (sourceQuestionnaire.Id != targetQuestionnaire.Id)
                    {
                        return false;
                    }

                    if (!CompareQuestions(sourceQuestionnaire, targetQuestionnaire))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Questions are matched by index on Id and Key, then on their answers.
        /// </summary>
        private static bool CompareQuestions(QuestionnaireElement q1, QuestionnaireElement q2)
        {
            if (q1.Questions is null && q2.Questions is not null)
            {
                return false;
            }

            if (q2.Questions is null && q1.Questions is not null)
            {
                return false;
            }

            if (q1.Questions is not null && q2.Questions is not null)
            {
                if (q1.Questions.Length != q2.Questions.Length)
                {
                    return false;
                }

                for (var i = 0; i < q1.Questions.Length; i++)
                {
                    var q1QuestionsElement = q1.Questions[i];
                    var q2QuestionsElement = q2.Questions[i];

                    if (q1QuestionsElement.Id != q2QuestionsElement.Id)
                    {
                        return false;
                    }

                    if (q1QuestionsElement.Key != q2QuestionsElement.Key)
                    {
                        return false;
                    }

                    if (!CompareAnswers(q1QuestionsElement.Answers, q2QuestionsElement.Answers))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Answers must match by index on IsSelected, Id and Key, so toggling a single selection is
        /// reported as a change.
        /// </summary>
        private static bool CompareAnswers(Answer[]? answers1, Answer[]? answers2)
        {
            if (answers1 is null && answers2 is not null)
            {
                return false;
            }

            if (answers2 is null && answers1 is not null)
            {
                return false;
            }

            if (answers1 is not null)
            {
                if (answers1.Length != answers2!.Length)
                {
                    return false;
                }

                for (var i = 0; i < answers1.Length; i++)
                {
                    var answer1 = answers1[i];
                    var answer2 = answers2[i];

                    if (answer1.IsSelected != answer2.IsSelected)
                    {
                        return false;
                    }

                    if (answer1.Id != answer2.Id)
                    {
                        return false;
                    }

                    if (answer1.Key != answer2.Key)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
