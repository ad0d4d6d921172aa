/*
 * Both tests build the container with Questionnaire1 as the personalization input tool. They store
 * answers to questionnaire "Questionnaire.PreferenceManager.A" in the client's social data and
 * read the resulting rules back from GetPersonalizationRules. The first test checks the
 * brightness, help and soft-gain rule states and that personalization counts as done. The second
 * shows that a null entry ahead of the questionnaire in the stored list still yields the
 * brightness state.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class PersonalizationJobTests
{
    [Fact]
    public void StoredQuestionnaireAnswersGiveThePersonalizationProfile()
    {
        using var provider = ExportComposition.Compose(services =>
        {
            services.AddProductModels(new Dictionary<string, object>(), new Dictionary<string, string[]>
            {
                ["FSVM.PersonalizationInputTool"] = new[] { "FSVM.PersonalizationInputTool.Questionnaire1" },
            });
        });
        var engine = provider.GetRequiredService<IPersonalizationEngine>();
        // An adult first-time wearer's stored questionnaire: a softer sound chosen, the help question left open.
        var client = new ClientData
        {
            ClinicalPatient = new ClinicalPatient { AgeInMonths = 600 },
            SocialClient = new SocialClient { PersonalizationQuestionnaires = new[] { new QuestionnaireElement
            {
                // The engine is given this questionnaire id together with question ids
                // "Brightness" and "Help" and their answer ids.
                Id = "Questionnaire.PreferenceManager.A",
                Questions = new[]
                {
                    new Question { Id = "Brightness", Answers = new[] { new Answer { Id = "Brightness.Reduced", IsSelected = true }, new Answer { Id = "Brightness.Standard" } } },
                    new Question { Id = "Help", Answers = new[] { new Answer { Id = "Help.Low" }, new Answer { Id = "Help.VeryHigh" } } },
                },
            } } },
        };

        // The second argument is null; the rules come from the client data alone.
        var rules = engine.GetPersonalizationRules(client, null);

        Assert.Equal(BrightnessRuleState.PossibleStates.Reduced, rules.OfType<BrightnessRule>().Single().Value.State);
        Assert.Equal(HelpRuleState.PossibleStates.VeryHigh, rules.OfType<HelpRule>().Single().Value.State);
        // The questionnaire holds no soft-gain question, yet exactly one SoftGainRule with state
        // Lowered is expected.
        Assert.Equal(SoftGainRuleState.PossibleStates.Lowered, rules.OfType<SoftGainRule>().Single().Value.State);
        // IsPersonalizationDone receives a session holding only this client data.
        Assert.True(engine.IsPersonalizationDone(new SessionData { ClientData = client }));
    }

    [Fact]
    public void AStoredQuestionnaireListWithAnEmptyEntryStillGivesThePersonalizationProfile()
    {
        using var provider = ExportComposition.Compose(services =>
        {
            services.AddProductModels(new Dictionary<string, object>(), new Dictionary<string, string[]>
            {
                ["FSVM.PersonalizationInputTool"] = new[] { "FSVM.PersonalizationInputTool.Questionnaire1" },
            });
        });
        var engine = provider.GetRequiredService<IPersonalizationEngine>();
        var client = new ClientData
        {
            ClinicalPatient = new ClinicalPatient { AgeInMonths = 600 },
            SocialClient = new SocialClient { PersonalizationQuestionnaires = new[] { null!, new QuestionnaireElement
            {
                Id = "Questionnaire.PreferenceManager.A",
                Questions = new[]
                {
                    new Question { Id = "Brightness", Answers = new[] { new Answer { Id = "Brightness.Reduced", IsSelected = true }, new Answer { Id = "Brightness.Standard" } } },
                    new Question { Id = "Help", Answers = new[] { new Answer { Id = "Help.Low" }, new Answer { Id = "Help.VeryHigh" } } },
                },
            } } },
        };

        var rules = engine.GetPersonalizationRules(client, null);

        // The brightness state matches the first test's, so the null entry does not stop the
        // stored answers from being read.
        Assert.Equal(BrightnessRuleState.PossibleStates.Reduced, rules.OfType<BrightnessRule>().Single().Value.State);
    }
}
