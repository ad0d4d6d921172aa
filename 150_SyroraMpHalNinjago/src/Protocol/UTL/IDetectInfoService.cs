using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// This interface exposes the methods of the DetectInformation Service
    /// </summary>
    public interface IDetectInfoService
    {
        /// <summary>
        /// Executes a DetectHI operation
        /// </summary>
        /// <param name="operationCode">The operation code</param>
        /// <param name="parameters">The parameters for the operation</param>
        /// <returns>The response of the operation</returns>
        Task<byte[]> ExecuteDetectHIOperationAsync(byte operationCode, byte[] parameters);

        /// <summary>
        /// Gets the service version
        /// </summary>
        /// <returns>The version of the service</returns>
        Task<Version> GetServiceVersion();
    }
}
