using System;

using Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings;

namespace Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings
{
    /// <summary>
    /// Serialized both by DataContract and by XmlSerializer under the root name "SEUSMap"; keep
    /// Units a plain array so both serializers can round-trip it.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [System.Xml.Serialization.XmlRoot("SEUSMap")]
    public class SharedEndUserSettingsMap
    {
        //Note that when updating the below, we have a chance to build a map based on lookups (by building into a dictionary), 
        //which would be needed if the array is large enough to make linear lookup slow. We expect only a few entries in the list so this should not be necessary,
        //and the dictionary approach would complicate the xml serialization.
        [System.Runtime.Serialization.DataMember(Order = 10, EmitDefaultValue = false)]
        public SEUSUnit[] Units { get; set; }

    }
}
