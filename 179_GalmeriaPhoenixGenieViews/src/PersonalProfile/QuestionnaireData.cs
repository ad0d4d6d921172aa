/*
 * Builds and keeps current a view-model tree of questionnaire elements, questions and answers for
 * the current fitting session, with play and pause commands for sounds mapped to element and
 * answer keys. Initialize loads a key-to-sound mapping from configuration, fetches the session's
 * questionnaires and converts each business element recursively into element, question and answer
 * data. Answer commands copy the UI selection back into the business objects and store the owning
 * element through the questionnaires manager. After SubscribeToEvents, questionnaire-change events
 * rebuild the whole tree or one element, and sound-status and remote-assistance events refresh the
 * play and pause commands. Those commands are created only by Initialize, which also fills the
 * sound mapping they look up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Personalization;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    public class QuestionnaireData : NotifyPropertyChanged, IPersonalizationMethodDetails
    {
        /// <summary>
        /// The {0} placeholder takes the question's Key, so a Key of "Noise" yields the resource
        /// key "String.PersonalProfile.Questionnaire.Noise.Label".
        /// </summary>
        private const string QuestionLabelFormat = "String.PersonalProfile.Questionnaire.{0}.Label";
        /// <summary>
        /// Filled with the answer's own Key, not the combined question and answer key used for
        /// sounds.
        /// </summary>
        private const string AnswerLabelFormat = "String.PersonalProfile.Questionnaire.{0}.Label";

        /// <summary>
        /// The dependencies are Lazy, so none is resolved in the constructor; each is created on
        /// the first .Value access.
        /// </summary>
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IQuestionnairesManager> questionnairesManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<ISoundManager> soundManager;
        private readonly Lazy<IClinicalDataManager> clientDataManager;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration;
        private readonly Lazy<IConditionCatalog> conditionCatalog;

        /// <summary>
        /// Snapshot of the sound manager's status, taken in Initialize and replaced on each status
        /// event; the play and pause checks compare against it instead of querying the sound
        /// manager.
        /// </summary>
        private SoundManagerStatus soundManagerStatus;
        /// <summary>
        /// Maps element Ids and "QuestionKey.AnswerKey" strings to sound ids; it stays null until
        /// Initialize runs.
        /// </summary>
        private Dictionary<string, string> soundMapping;
        private ListeningPreferencesQuestionnaire listeningPreferencesQuestionnaire;
        /// <summary>
        /// Read once per Initialize; CanPlaySound uses this cached value and does not re-query the
        /// condition catalog.
        /// </summary>
        private bool isTelririaProgrammerInRemote;

        public PersonalizationMethods PersonalizationMethod => PersonalizationMethods.Questionnaire;

        public QuestionnaireElementData HeaderElement
        {
            get => GetBackingValue<QuestionnaireElementData>();
            set => SetBackingValue(value);
        }

        public ListeningPreferencesQuestionnaire ListeningPreferencesQuestionnaire => listeningPreferencesQuestionnaire;

        public UICollection<QuestionnaireElementData> Elements { get; } = new UICollection<QuestionnaireElementData>();

        public QuestionnaireData(
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IQuestionnairesManager> questionnairesManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<ISoundManager> soundManager,
            Lazy<IClinicalDataManager> clientDataManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ISortingService> sortingService,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<IConditionCatalog> conditionCatalog,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration)
        {
            this.provideFittingSession = provideFittingSession;
            this.questionnairesManager = questionnairesManager;
            this.eventAggregator = eventAggregator;
            this.soundManager = soundManager;
            this.clientDataManager = clientDataManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.sortingService = sortingService;
            this.configurationManagerSupport = configurationManagerSupport;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
            this.conditionCatalog = conditionCatalog;
            // Keeps the header flag consistent on every collection change: the first element is
            // flagged and exposed as HeaderElement, all others are unflagged. When the collection
            // is emptied, for example by ReInitialize, HeaderElement becomes null.
            Elements.CollectionChanged += (sender, args) =>
            {
                var firstElement = Elements.FirstOrDefault();

                if (firstElement != null)
                {
                    firstElement.IsHeaderItem = true;
                }

                HeaderElement = firstElement;

                Elements.Skip(1).ForEach(i => i.IsHeaderItem = false);
            };
        }

        public void Initialize(ListeningPreferencesQuestionnaire listeningPreferencesQuestionnaire)
        {
            this.isTelririaProgrammerInRemote = conditionCatalog.Value.IsTrue("IsTelririaProgrammerInOffsiteSession", null);

            SoundConfigurationMappingLayout soundConfigurationMapping =
                configurationManagerSupport.Value.LoadConfigurationDocument<SoundConfigurationMappingLayout>("SoundConfigurationMapping.PersonalProfile", "CommonUI");

            if (soundConfigurationMapping != null)
            {
                // ToDictionary throws if two mappings share a Key, so the configuration must not
                // repeat keys.
                this.soundMapping = soundConfigurationMapping.Mappings.ToDictionary(c => c.Key, c => c.SoundId);
            }
            else
            {
                this.soundMapping = new Dictionary<string, string>();
                this.Logger().Warn("Sound mapping for personal profile not found: SoundConfigurationMapping.PersonalProfile.xml");
            }

            this.soundManagerStatus = soundManager.Value.Status;

            // If the manager returns null, Elements stays empty and the listening preferences
            // field is left unchanged, including the argument passed in.
            var responses = questionnairesManager.Value.GetQuestionnaires(provideFittingSession.Value.SessionId);

            if (responses != null)
            {
                this.Elements.AddRange(responses.Select(
                    q =>
                    {
                        // A top-level element is passed as its own Id-bearing parent, so its
                        // answers report changes against itself.
                        QuestionnaireElementData questionnaireElementData = CreateQuestionnaireElementData(q, q);

                        return questionnaireElementData;
                    }));

                this.listeningPreferencesQuestionnaire = listeningPreferencesQuestionnaire;

                if (this.listeningPreferencesQuestionnaire is null)
                {
                    // A new ListeningPreferencesQuestionnaire is created only when the caller
                    // supplied none.
                    this.listeningPreferencesQuestionnaire = new ListeningPreferencesQuestionnaire(this.provideFittingSession, clientDataManager, sortingService);
                }

                // Available as soon as at least one top-level response has Questions or Elements;
                // when all of them have neither, it is marked unavailable.
                var populatedElements = responses.Count(c => c.Questions != null || c.Elements != null);

                if (populatedElements > 0)
                {
                    this.listeningPreferencesQuestionnaire.IsAvailable = true;
                }
                else
                {
                    this.listeningPreferencesQuestionnaire.IsAvailable = false;
                }
            }
        }

        private void ReInitialize()
        {
            // The current listening preferences object is kept across the rebuild, so Initialize
            // reuses it instead of creating a new one. Clearing first is required because
            // Initialize appends to Elements.
            var listeningPreferencesQuestionnaire = this.listeningPreferencesQuestionnaire;
            this.Elements.Clear();
            Initialize(listeningPreferencesQuestionnaire);
        }

        public void SubscribeToEvents()
        {
            eventAggregator.Value.Subscribe<QuestionnaireChangedEvent>(OnQuestionnaireChanged, EventThread.MainThread);
            eventAggregator.Value.Subscribe<SoundManagerStatusChangedEvent>(OnSoundManagerStateChanged, EventThread.MainThread);
            eventAggregator.Value.Subscribe<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged, EventThread.MainThread);
        }

        public void UnsubscribeFromEvents()
        {
            eventAggregator.Value.Unsubscribe<QuestionnaireChangedEvent>(OnQuestionnaireChanged);
            eventAggregator.Value.Unsubscribe<SoundManagerStatusChangedEvent>(OnSoundManagerStateChanged);
            eventAggregator.Value.Unsubscribe<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
        }

        private QuestionnaireElementData CreateQuestionnaireElementData(BusinessLogic.QuestionnaireElement parentWithId, BusinessLogic.QuestionnaireElement dataItem)
        {
            // Read per element: with technical mode on the commands get the audio player graphics,
            // otherwise an empty GraphicKey.
            var isInTechnicalMode = featureTogglesConfiguration.Value.IsEnabled(FeatureName.FittingSessionTechnicalModeEnabled);
            // Captured in the command lambdas; the element's Id is the key looked up in
            // soundMapping for its sound.
            var uniqueId = dataItem.Id;

            var element = new QuestionnaireElementData
            {
                Id = dataItem.Id,
                Key = dataItem.Key,
                PlayCommand = new UICommand(
                    () => PlaySound(uniqueId),
                    () => CanPlaySound(uniqueId),
                    () => IsPlayAvailable(uniqueId))
                {
                    Id = "PlaySound." + dataItem.Id,
                    GraphicKey = isInTechnicalMode ? "AudioPlayer.Play" : string.Empty,
                    DescriptionKey = GetSoundDescription(uniqueId)
                },
                PauseCommand = new UICommand(
                    () => PauseSound(),
                    () => CanPauseSound(uniqueId),
                    () => IsPauseAvailable(uniqueId))
                {
                    Id = "PauseSound." + dataItem.Id,
                    GraphicKey = isInTechnicalMode ? "AudioPlayer.Pause" : string.Empty,
                    DescriptionKey = GetSoundDescription(uniqueId)
                }
            };

            UpdateQuestionnaireElement(parentWithId, element, dataItem);

            return element;
        }

        private void UpdateQuestionnaireElement(BusinessLogic.QuestionnaireElement parentWithId, QuestionnaireElementData element, BusinessLogic.QuestionnaireElement dataItem)
        {
            // Clearing lets UpdateQuestionnaire rebuild an existing element in place without
            // duplicating children.
            element.SubElements.Clear();
            element.Questions.Clear();

            // Children are tied to the nearest ancestor that has an Id. For example, under element
            // "A" a child with an empty Id passes "A" down, so answer commands beneath it persist
            // "A" through NotifyChange.
            var parent = string.IsNullOrEmpty(dataItem.Id) ? parentWithId : dataItem;

            element.IsEnabled = dataItem.IsEnabled;

            if (dataItem.Elements != null)
            {
                element.SubElements.AddRange(dataItem.Elements.Select(e => CreateQuestionnaireElementData(parent, e)));
            }

            if (dataItem.Questions != null)
            {
                element.Questions.AddRange(dataItem.Questions.Select(q => CreateQuestionnaireQuestionData(parent, q)));
            }
        }

        /// <summary>
        /// The label key is derived from the question Key, while the selection state and items come
        /// from UpdateQuestionnaireQuestionData.
        /// </summary>
        private QuestionnaireQuestionData CreateQuestionnaireQuestionData(BusinessLogic.QuestionnaireElement parentElement, BusinessLogic.Question dataItem)
        {
            var question = new QuestionnaireQuestionData
            {
                MultiSelect = dataItem.MultiSelect,
                LabelKey = string.Format(CultureInfo.InvariantCulture, QuestionLabelFormat, dataItem.Key)
            };

            UpdateQuestionnaireQuestionData(parentElement, question, dataItem);

            return question;
        }

        private void UpdateQuestionnaireQuestionData(BusinessLogic.QuestionnaireElement parentElement, QuestionnaireQuestionData question, BusinessLogic.Question dataItem)
        {
            // Items are rebuilt from scratch each time; a null Answers list leaves the question
            // with no items and SelectedItem untouched.
            question.Items.Clear();

            if (dataItem.Answers != null)
            {
                question.Items.AddRange(dataItem.Answers.Select(a => CreateQuestionnaireAnswerData(parentElement, question, dataItem, a)));

                if (!question.MultiSelect)
                {
                    // For single-select questions only the first answer flagged IsSelected counts.
                    // Single throws if Items holds two entries with that Id.
                    var selectedAnswer = dataItem.Answers.FirstOrDefault(a => a.IsSelected);
                    question.SelectedItem = selectedAnswer != null ? question.Items.Single(item => item.Id == selectedAnswer.Id) : null;
                }
            }
        }

        private UIDataItem CreateQuestionnaireAnswerData(BusinessLogic.QuestionnaireElement parentElement, QuestionnaireQuestionData parentQuestion, BusinessLogic.Question parentDataItem, BusinessLogic.Answer dataItem)
        {
            var answerElement = new AnswerElementData { Id = dataItem.Id };

            // Sound key for the answer, combining both keys; question "Noise" and answer "Low"
            // give "Noise.Low".
            string uniqueAnswerId = parentDataItem.Key + "." + dataItem.Key;

            var isInTechnicalMode = featureTogglesConfiguration.Value.IsEnabled(FeatureName.FittingSessionTechnicalModeEnabled);

            // The command carries the Id-bearing ancestor, not necessarily the direct parent
            // element, so the whole ancestor is written back on execution. IsChecked starts from
            // the business answer's IsSelected.
            answerElement.AnswerCommand = new UICommand(
                () => ExecuteAnswer(parentElement, parentQuestion, parentDataItem),
                CanExecuteAnswer)
            {
                Id = dataItem.Id,
                LabelKey = string.Format(CultureInfo.InvariantCulture, AnswerLabelFormat, dataItem.Key),
                IsChecked = dataItem.IsSelected
            };

            answerElement.PlayCommand = new UICommand(
                    () => PlaySound(uniqueAnswerId),
                    () => CanPlaySound(uniqueAnswerId),
                    () => IsPlayAvailable(uniqueAnswerId))
            {
                Id = "PlaySound." + dataItem.Id,
                GraphicKey = isInTechnicalMode ? "AudioPlayer.Play" : string.Empty,
                DescriptionKey = GetSoundDescription(uniqueAnswerId)
            };

            answerElement.PauseCommand = new UICommand(
                () => PauseSound(),
                () => CanPauseSound(uniqueAnswerId),
                () => IsPauseAvailable(uniqueAnswerId))
            {
                Id = "PauseSound." + dataItem.Id,
                GraphicKey = isInTechnicalMode ? "AudioPlayer.Pause" : string.Empty,
                DescriptionKey = GetSoundDescription(uniqueAnswerId)
            };

            return answerElement;
        }

        /// <summary>
        /// Produces a resource key of the form "String." plus the mapped sound id, or null when the
        /// key has no sound mapping.
        /// </summary>
        private string GetSoundDescription(string id)
        {
            if (this.soundMapping.TryGetValue(id, out var soundId))
            {
                return "String." + soundId;
            }

            return null;
        }

        private static bool CanExecuteAnswer()
        {
            return true;
        }

        /// <summary>
        /// The order matters: the business answers must be updated from the UI state before the
        /// element is sent to the manager, or the stored element would carry the old selection.
        /// </summary>
        private void ExecuteAnswer(BusinessLogic.QuestionnaireElement element, QuestionnaireQuestionData question, BusinessLogic.Question dataItem)
        {
            SynchronizeAnswers(question, dataItem);
            NotifyChange(element);
        }

        private static void SynchronizeAnswers(QuestionnaireQuestionData question, BusinessLogic.Question dataItem)
        {
            // Multi-select copies each command's IsChecked into the matching business answer;
            // Single throws if an answer has no item with its Id or more than one.
            if (question.MultiSelect)
            {
                dataItem.Answers.ForEach(a =>
                {
                    AnswerElementData answer = question.Items.OfType<AnswerElementData>().Single(c => c.Id == a.Id);
                    a.IsSelected = answer.AnswerCommand.IsChecked;
                });
            }
            else
            {
                // Single-select marks only the answer whose Id equals SelectedItem.Id; a null
                // SelectedItem clears every answer.
                dataItem.Answers.ForEach(a => a.IsSelected = (question.SelectedItem != null) && (a.Id == question.SelectedItem.Id));
            }
        }

        private void NotifyChange(BusinessLogic.QuestionnaireElement element)
        {
            var fittingSession = this.provideFittingSession.Value.SessionId;
            // The element is stored under the current session id, which is read on each call.
            questionnairesManager.Value.SetQuestionnaireElement(fittingSession, element);
        }

        private void OnQuestionnaireChanged(QuestionnaireChangedEvent e)
        {
            // A "Root" change rebuilds the whole tree; any other Id updates just the matching
            // element.
            if (e.QuestionnaireElementId == "Root")
            {
                ReInitialize();
                return;
            }

            UpdateQuestionnaire(e.QuestionnaireElementId);
        }

        private void UpdateQuestionnaire(string questionnaireElementId)
        {
            var fittingSession = this.provideFittingSession.Value.SessionId;
            // The fresh business element serves as both the Id-bearing parent and the data source.
            // If no view element has the Id, nothing changes.
            BusinessLogic.QuestionnaireElement questionnaireElement = questionnairesManager.Value.GetQuestionnaireElement(fittingSession, questionnaireElementId);
            QuestionnaireElementData element = GetQuestionnaireElement(Elements, questionnaireElementId);

            if (element != null)
            {
                UpdateQuestionnaireElement(questionnaireElement, element, questionnaireElement);
            }
        }

        /// <summary>
        /// Depth-first, pre-order search through SubElements; the first element with a matching Id
        /// wins, and a null collection yields null.
        /// </summary>
        private static QuestionnaireElementData GetQuestionnaireElement(IEnumerable<QuestionnaireElementData> questionnaireElements, string questionnaireElementId)
        {
            if (questionnaireElements == null)
            {
                return null;
            }

            foreach (QuestionnaireElementData questionnaireElement in questionnaireElements)
            {
                if (questionnaireElement.Id == questionnaireElementId)
                {
                    return questionnaireElement;
                }

                QuestionnaireElementData element = GetQuestionnaireElement(questionnaireElement.SubElements, questionnaireElementId);

                if (element != null)
                {
                    return element;
                }
            }

            return null;
        }

        private void OnSoundManagerStateChanged(SoundManagerStatusChangedEvent e)
        {
            // The status is stored before refreshing, since every availability check reads
            // soundManagerStatus.
            this.soundManagerStatus = e.Status;

            RefreshPlayPauseCommands();
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            // Remote assistance state only affects CanPlaySound, but both commands are refreshed
            // together.
            RefreshPlayPauseCommands();
        }

        private void RefreshPlayPauseCommands()
        {
            // Iterates a copy of Elements. Walks the top-level elements and the answers of their
            // own questions, refreshing play and pause commands on each.
            foreach (QuestionnaireElementData element in Elements.ToList())
            {
                element.PlayCommand?.Refresh();
                element.PauseCommand?.Refresh();

                IEnumerable<AnswerElementData> answers = element.Questions.SelectMany(question => question.Items.OfType<AnswerElementData>());

                foreach (AnswerElementData answerElement in answers)
                {
                    answerElement.PlayCommand?.Refresh();
                    answerElement.PauseCommand?.Refresh();
                }
            }
        }

        private bool IsPlayAvailable(string key)
        {
            var playSoundId = GetSoundIdOrNull(key);
            // Play is offered for any mapped key whose sound is not the current one, or whose
            // sound is current but Ready or Paused. For example, with current sound "S1" Playing,
            // a key mapped to "S1" is false so pause is shown instead, while a key mapped to "S2"
            // is true.
            var result = playSoundId != null
                && (this.soundManagerStatus.SoundId != playSoundId
                    || (this.soundManagerStatus.PlaybackStatus == SoundPlaybackStatus.Ready
                        || this.soundManagerStatus.PlaybackStatus == SoundPlaybackStatus.Paused));

            return result;
        }

        private bool CanPlaySound(string key)
        {
            // Playing is blocked whenever remote assistance is not off, and while the cached
            // remote programmer condition holds, regardless of sound state.
            if (!remoteAssistanceStatus.Value.IsOff)
            {
                return false;
            }

            if (this.isTelririaProgrammerInRemote)
            {
                return false;
            }

            return IsPlayAvailable(key);
        }

        private void PlaySound(string key)
        {
            var playSoundId = GetSoundIdOrNull(key);

            if (playSoundId != null)
            {
                // Resuming applies only when the same sound is paused; in every other case Play is
                // called with the mapped id, which switches to it or restarts it.
                if (playSoundId == this.soundManagerStatus.SoundId && this.soundManagerStatus.PlaybackStatus == SoundPlaybackStatus.Paused)
                {
                    this.soundManager.Value.Resume();
                }
                else
                {
                    this.soundManager.Value.Play(playSoundId);
                }
            }
        }

        private bool IsPauseAvailable(string key)
        {
            // Pause is offered only for the key whose mapped sound is the current one and is
            // Playing, so at most the controls sharing that sound id show pause.
            return GetSoundIdOrNull(key) == this.soundManagerStatus.SoundId
                && this.soundManagerStatus.PlaybackStatus == SoundPlaybackStatus.Playing;
        }

        private bool CanPauseSound(string key)
        {
            return IsPauseAvailable(key);
        }

        private void PauseSound()
        {
            this.soundManager.Value.Pause();
        }

        /// <summary>
        /// Not tied to any command or event here; it stops whatever the sound manager is playing.
        /// </summary>
        internal void StopSound()
        {
            this.soundManager.Value.Stop();
        }

        /// <summary>
        /// Returns null for unmapped keys, which makes IsPlayAvailable false and PlaySound do
        /// nothing.
        /// </summary>
        private string GetSoundIdOrNull(string key)
        {
            if (this.soundMapping.TryGetValue(key, out var soundId))
            {
                return soundId;
            }

            return null;
        }
    }
}
