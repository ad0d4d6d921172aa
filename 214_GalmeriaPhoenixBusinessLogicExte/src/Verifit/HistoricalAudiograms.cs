/*
 * Keeps earlier Verifit audiograms for each side as a serializable session data object, with
 * constants Name and SnapshotName. Copy builds a new Sideable of new arrays, filling each element
 * with that element's own Copy.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataContract]
    [SessionDataContract]
    internal class HistoricalAudiograms : IGenericDataObject
    {
        public const string Name = "HistoricalAudiograms";
        public const string SnapshotName = "HistoricalAudiogramsSnapshot";
        [DataMember]
        public Sideable<VerifitSpectrum[]> Audiograms { get; set; }

        public IGenericDataObject Copy()
        {
            var result = new HistoricalAudiograms();
            if (Audiograms is not null)
            {
                // Each side's array is allocated at the source length, or left null when the
                // source side is null, before the loop fills it element by element.
                result.Audiograms = new Sideable<VerifitSpectrum[]>()
                {
                    Left = Audiograms.Left != null ? new VerifitSpectrum[Audiograms.Left.Length] : null,
                    Right = Audiograms.Right != null ? new VerifitSpectrum[Audiograms.Right.Length] : null,
                };
                foreach (var side in result.Audiograms.StrictSides())
                {
                    for (var idx = 0; idx < Audiograms.Value(side).Length; idx++)
                    {
                        result.Audiograms.Value(side)[idx] = Audiograms.Value(side)[idx].Copy();
                    }
                }
            }
            return result;
        }
    }
}
