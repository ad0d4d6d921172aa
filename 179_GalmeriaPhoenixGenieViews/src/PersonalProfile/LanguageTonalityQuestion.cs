/*
 * Builds a questionnaire question whose options are the ISO language codes that the clinical data
 * manager returns for the current fitting session. Each option is a UICommand that writes its code
 * into the session's basic personal profile when run. The constructor sets the label, builds the
 * commands, sorts them into Items, and only then preselects the stored language, since the
 * selection is looked up in Items.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    public class LanguageTonalityQuestion : QuestionnaireQuestionData
    {
        private readonly System.Lazy<IProvideFittingSession> provideFittingSession;
        private readonly System.Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly System.Lazy<ISortingService> sortingService;

        private IEnumerable<UICommand> languageCommands;
        private const string LanguageLabelPrefix = "String.LanguageCode.";

        public LanguageTonalityQuestion(System.Lazy<IProvideFittingSession> provideFittingSession, System.Lazy<IClinicalDataManager> clinicalDataManager, System.Lazy<ISortingService> sortingService)
        {
            this.provideFittingSession = provideFittingSession;
            this.clinicalDataManager = clinicalDataManager;
            this.sortingService = sortingService;
            this.SetLabel();

            string[] languageCodes = this.clinicalDataManager.Value.GetIsoLanguageCodes(this.provideFittingSession.Value.SessionId);

            // Select is deferred, so the UICommand objects are created only when the sequence is
            // enumerated. Each lambda captures its own code l as both label suffix and Id.
            this.languageCommands = languageCodes.Select(l =>
           new UICommand(() => ExecuteSelectLanguage(l), () => true)
            {
                LabelKey = LanguageLabelPrefix + l,
                Id = l
            });

            // This must run before the preselection below, because Items is empty until Reset
            // fills it here.
            this.SortAndSetLanguages();

            BasicPersonalProfile basicPersonalProfile = clinicalDataManager.Value.GetBasicPersonalProfile(this.provideFittingSession.Value.SessionId);
            // A null stored code, or a code missing from the list, leaves no item selected. The
            // Any check keeps Single from throwing when the code is absent.
            if (basicPersonalProfile.LanguageCode != null)
            {
                var selectedLanguageCode = basicPersonalProfile.LanguageCode;
                if (this.Items.Any(i => i.Id == selectedLanguageCode))
                {
                    this.SelectedItem = this.Items.Single(i => i.Id == selectedLanguageCode);
                }
            }
        }

        [LanguageChangeAware]
        void SetLabel()
        {
            this.Label = PhoenixStringExtension.GetString("String.PersonalProfile.Questionnaire.Question.ClientLanguage.Label");
        }
        
        [LanguageChangeAware]
        void SortAndSetLanguages()
        {
          // The list is sorted twice, first under the "PersonalData.Languages" key and then under
          // the "NoneFirst" key. The result replaces languageCommands, so a later call re-sorts
          // the already sorted list.
          var sortedLanguages =  this.sortingService.Value.Sort("PersonalData.Languages", this.languageCommands, item1 => item1.Id, item2 => item2.Label);
            this.languageCommands =  this.sortingService.Value.Sort(
                "PersonalData.Languages.NoneFirst",
                sortedLanguages,
                item => item.Id,
                item => item.Label);

            this.Items.Reset(this.languageCommands);
        }

        private void ExecuteSelectLanguage(string language)
        {
            // The profile is fetched again at click time and only LanguageCode is changed, so the
            // other fields are written back as they were read.
            BasicPersonalProfile basicPersonalProfile = clinicalDataManager.Value.GetBasicPersonalProfile(this.provideFittingSession.Value.SessionId);
            basicPersonalProfile.LanguageCode = language;
            clinicalDataManager.Value.SetBasicPersonalProfile(this.provideFittingSession.Value.SessionId, basicPersonalProfile);
        }
    }
}
