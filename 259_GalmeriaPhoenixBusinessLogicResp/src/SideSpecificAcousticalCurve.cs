namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Data type that containes an array of curves and the information which side the curves are refered to. Curves can be either input or output curves.
    /// </summary>
    [DataContract]
    internal class SideSpecificAcousticalCurve
    {
        /// <summary>
        /// Curves may be input or output curves, and all of them refer to the one Side below.
        /// </summary>
        [DataMember]
        public AcousticalCurve[] Curves { get; set; }

        [DataMember]
        public StrictSide Side { get; set; }
    }
}
