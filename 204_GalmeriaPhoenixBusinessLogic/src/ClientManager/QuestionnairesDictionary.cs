/*
 * Keeps Id-keyed lookups of the elements, questions and answers in a questionnaire tree, and
 * CopyFrom writes another set's values into the objects already held, so any tree that references
 * them sees the change.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    internal class QuestionnairesDictionary
    {
        public QuestionnairesDictionary()
        {
            this.Elements = new Dictionary<string, QuestionnaireElement>();
            this.Questions = new Dictionary<string, Question>();
            this.Answers = new Dictionary<string, Answer>();
        }

        public IDictionary<string, QuestionnaireElement> Elements { get; set; }

        public IDictionary<string, Question> Questions { get; set; }

        public IDictionary<string, Answer> Answers { get; set; }

        /// <summary>
        /// Every key in other must already exist in this instance, or the indexer throws
        /// KeyNotFoundException; answers are copied first, then questions, then elements.
        /// </summary>
        public void CopyFrom(QuestionnairesDictionary other)
        {
            foreach (var key in other.Answers.Keys)
            {
                this.Answers[key].CopyFrom(other.Answers[key]);
            }

            foreach (var key in other.Questions.Keys)
            {
                this.Questions[key].CopyFrom(other.Questions[key]);
            }

            foreach (var key in other.Elements.Keys)
            {
                this.Elements[key].CopyFrom(other.Elements[key]);
            }
        }
    }
}
