/*
 * XML-serializable shape for questionnaire variants: a root array of variants, each with an Id
 * attribute and named questionnaires.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.PersonalizationEngine
{
    public class QuestionnairesVariantsRoot
    {
        public QuestionnairesVariant[] QuestionnairesVariants { get; set; }
    }

    public class QuestionnairesVariant
    {

        [XmlAttribute]
        public string Id { get; set; }

        [XmlArray("Questionnaires")]
        public string[] Questionnaires { get; set; }
    }
}
