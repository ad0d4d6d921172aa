/*
 * Names the connection scenarios; several names are aliases that share another member's underlying
 * value.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{    
    [DataContract]
    public enum ConnectScenario
    {
        [EnumMember]
        Default,
        [EnumMember]
        ConnectToSelected,
        /// <summary>
        /// Implicitly 2, following ConnectToSelected's 1.
        /// </summary>
        FirstTimeConnect,
        Connect = Default,
        UpdateOrCreate = Default,
        ConnectToSelectedInstruments = ConnectToSelected,
        Upgrade = 3
    }
}
