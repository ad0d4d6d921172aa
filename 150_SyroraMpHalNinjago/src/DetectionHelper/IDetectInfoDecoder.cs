using System.Threading.Tasks;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.Ninjago.DetectionHelper
{
    /// <summary>Detect information decoder.</summary>
    public interface IDetectInfoDecoder
    {
        /// <summary>Decode detect information.</summary>
        /// <param name="detectData">Raw detect data.</param>
        /// <param name="detectInfo">What kind of detect data has been requested.</param>
        /// <returns>Detect information with added decoded data.</returns>
        Task<DetectInformation> DecodeDetectInformation(byte[] detectData, int detectInfo);
    }
}
