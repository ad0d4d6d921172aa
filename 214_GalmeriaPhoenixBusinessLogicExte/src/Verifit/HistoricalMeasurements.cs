/*
 * Holds a session's stored and live-preview Verifit measurement results as a serializable session
 * data object. Copy gives each array a new array of element copies and leaves a null array null.
 * MeasurementSessionResults pairs stored and live results as plain arrays without serialization
 * attributes.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataContract]
    [SessionDataContract]
    public class HistoricalMeasurements : IGenericDataObject
    {
        public const string Name = "HistoricalMeasurements";
        public const string SnapshotName = "HistoricalMeasurementsSnapshot";

        [DataMember]
        public VerifitMeasurementResult[] LivePreview { get; set; }

        [DataMember]
        public VerifitMeasurementResult[] MeasurementResults { get; set; }

        public IGenericDataObject Copy()
        {
            var result = new HistoricalMeasurements();
            // The two arrays are copied independently, so either can be null while the other is
            // copied, and an empty array copies to an empty array.
            if (MeasurementResults != null)
            {
                result.MeasurementResults = new VerifitMeasurementResult[MeasurementResults.Length];
                for (int i = 0; i < MeasurementResults.Length; i++)
                {
                    result.MeasurementResults[i] = MeasurementResults[i].Copy();
                }
            }
            if (LivePreview != null)
            {
                result.LivePreview = new VerifitMeasurementResult[LivePreview.Length];
                for (int i = 0; i < LivePreview.Length; i++)
                {
                    result.LivePreview[i] = LivePreview[i].Copy();
                }
            }
            return result;
        }
    }

    public class MeasurementSessionResults
    {
        public VerifitMeasurementResult[] Stored { get; set; }
        public VerifitMeasurementResult[] Live { get; set; }
    }
}
