/*
 * A serialisable pair that binds a string key to a PropertyBase value, with Key written before
 * Value.
 */
namespace Galmeria.Phoenix
{
    using System.Runtime.Serialization;

    [DataContract]
    public class EusEntry
    {
        [DataMember(Order = 10)]
        public string Key { get; set; }

        [DataMember(Order = 20)]
        public PropertyBase Value { get; set; }

        public EusEntry()
        {
        }
        /// <summary>
        /// Both references are stored exactly as given, and null is accepted for either one.
        /// </summary>
        public EusEntry(string key, PropertyBase value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
