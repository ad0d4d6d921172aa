/*
 * Abstract base for rule states; declaring Equals and GetHashCode abstract makes every concrete
 * state implement its own equality.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    public abstract class PersonalizationRuleState
    {
        public abstract override int GetHashCode();

        public abstract override bool Equals(object obj);
    }
}
