using System.Runtime.Serialization;
// using Galmeria.Phoenix.BusinessLogic.DataComposer;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Session data containing information on the current connect scenario. A connect scenario describes what the fitter wants to do with the instrument.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class ConnectSession : IGenericDataObject
    {
        /// <summary>
        /// The connect scenario.
        /// </summary>
        [DataMember(Order = 10)]
        public ConnectScenario ConnectScenario { get; set; }

        /// <summary>
        /// ConnectScenario is assigned as-is, so the copy shares the same scenario value as the
        /// original.
        /// </summary>
        public IGenericDataObject Copy()
        {
            return new ConnectSession
            {
                ConnectScenario = ConnectScenario,
            };
        }
    }
}
