/*
 * Holds a session's trimmer values and the completed automatic adaptation for both sides as a data
 * contract, with members serialized in their Order sequence, and builds a separate copy through
 * Copy.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(Dictionary<string, string>))]
    public class RealEarMeasurementBinauralData : IGenericDataObject
    {
        [DataMember(Order = 10)]
        public Dictionary<string, string> Trimmers { get; set; }

        [DataMember(Order = 20)]
        public Sideable<AutomaticAdaptationInfo> CompletedAutomaticAdaptation { get; set; }
        
        [DataMember(Order = 30)]
        public Dictionary<string, double[][]> MatrixTrimmers { get; set; }

        /// <summary>
        /// Null members stay null in the copy; the dictionaries get new instances with the same
        /// entries, and each side's adaptation info goes through its own Copy, staying null when
        /// absent.
        /// </summary>
        public IGenericDataObject Copy()
        {
            var result = new RealEarMeasurementBinauralData();

            if (Trimmers != null)
            {
                result.Trimmers = new Dictionary<string, string>(Trimmers);
            }

            if (MatrixTrimmers != null)
            {
                // The jagged arrays held in MatrixTrimmers are the same array objects in both
                // instances, so changing an element is seen by both.
                result.MatrixTrimmers = new Dictionary<string, double[][]>(MatrixTrimmers);
            }

            if (CompletedAutomaticAdaptation != null)
            {
                result.CompletedAutomaticAdaptation = new Sideable<AutomaticAdaptationInfo>
                {
                    Left = CompletedAutomaticAdaptation.Left?.Copy(),
                    Right = CompletedAutomaticAdaptation.Right?.Copy()
                };
            }

            return result;
        }
    }
}
