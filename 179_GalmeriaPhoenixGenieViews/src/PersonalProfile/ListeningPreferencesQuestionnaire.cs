/*
 * Defines the listening-preferences questionnaire under the key
 * "Questionnaire.ListeningPreferences". Its constructor passes the three lazy services to one
 * LanguageTonalityQuestion, which is its only question. IsAvailable keeps its flag in the base
 * class's backing-value store under the name "IsAvailable".
 */
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    public class ListeningPreferencesQuestionnaire : QuestionnaireElementData
    {
        public ListeningPreferencesQuestionnaire(System.Lazy<IProvideFittingSession> provideFittingSession, System.Lazy<IClinicalDataManager> clinicalDataManager, System.Lazy<ISortingService> sortingService)
        {
            this.Key = "Questionnaire.ListeningPreferences";
            this.Questions.Add(new LanguageTonalityQuestion(provideFittingSession, clinicalDataManager, sortingService));           
        }

        public bool IsAvailable
        {
            get
            {
                return this.GetBackingValue<bool>("IsAvailable");
            }
            set
            {
                this.SetBackingValue<bool>(value, "IsAvailable");
            }
        }
    }    
}
