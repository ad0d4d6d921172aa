using System.Collections.Generic;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Describes an action for one connection, named by SessionId and Port; Input values are raw
    /// and the consumer must convert units.
    /// </summary>
    public class ActionInfo
    {
        /// <summary>
        /// The name of the action.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Dictionary of data members with respective values from the HI, in raw format. 
        /// Unit conversions must be done by the consumer within the software application.
        /// </summary>
        public IReadOnlyDictionary<string, object> Input { get; set; }

        /// <summary>
        /// The session id of the connection.
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// The virtual port of the connection.
        /// </summary>
        public string Port { get; set; }
    }
}
