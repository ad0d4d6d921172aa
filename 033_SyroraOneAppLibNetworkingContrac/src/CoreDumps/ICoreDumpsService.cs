/*
 * Uploads a batch of core-dump DTOs asynchronously and returns a sequence of UploadCoreDumpsResult
 * values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.Contracts.CoreDumps;

public interface ICoreDumpsService
{
    Task<IEnumerable<UploadCoreDumpsResult>> UploadCoreDumpsAsync(IEnumerable<CoreDumpsDto> coreDumpsDtos);
}
