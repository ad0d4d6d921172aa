/*
 * Adapts the HAL core dump manager to the Phoenix ICoreDumpManager contract, registered as one
 * shared instance under the contract name "HalManagerAdapter". Each method forwards its arguments
 * to the injected HAL manager. Phoenix types are converted to HAL types on the way in, and HAL
 * results to Phoenix types on the way out. Strings, numbers, versions and byte arrays pass through
 * unchanged, and the adapter keeps no state besides the injected manager.
 */
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.HalDataTypes;
using CoreDumpManager = Syrora.MpHal.CoreDumpManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

[Export("HalManagerAdapter", typeof(ICoreDumpManager), IsSingleton = true)]
internal class CoreDumpManagerAdapter : ICoreDumpManager
{
    private readonly CoreDumpManager.ICoreDumpManager coreDumpManager;

    [ImportingConstructor]
    public CoreDumpManagerAdapter(CoreDumpManager.ICoreDumpManager coreDumpManager)
    {
        this.coreDumpManager = coreDumpManager;
    }

    public string ConvertToJson(HiidData hiidData, bool indented = false)
    {
        // A null hiidData is passed on as null rather than converted, and the HAL manager receives
        // it as such.
        return coreDumpManager.ConvertToJson(hiidData?.ToHalType(), indented);
    }
    
    public async Task<RawCoreDump[]> GetCoreDumpDataAsync(string sessionId, string port, params int[] coreDumpIds)
    {
       // The result array keeps its length and order: null entries stay null and every other entry
       // is converted one by one. ConfigureAwait(false) lets the mapping run without returning to
       // the caller's synchronization context.
       return (await coreDumpManager.GetCoreDumpDataAsync(sessionId, port,coreDumpIds)
                    .ConfigureAwait(false))
                    .Select(x => x is null ? null : x.ToPhoenixType()).ToArray();
    }

    public async Task<CoreDumpMetadata> GetCoreDumpInfoAsync(string sessionId,string port)
    {
        var coreDumpInfo = await coreDumpManager.GetCoreDumpInfoAsync(sessionId, port).ConfigureAwait(false);
        
        // A null info result from the HAL yields null instead of a converted object.
        return coreDumpInfo?.ToPhoenixType();
    }

    public int GetEsPlatformTargetUid(string sessionId, string port)
    {
        return coreDumpManager.GetEsPlatformTargetUid(sessionId, port);
    }

    public string GetHiidDataAsJson(string sessionId,string port)
    {
        return coreDumpManager.GetHiidDataAsJson(sessionId, port);
    }

    public (string translatedCoreDumpJson, string translatedCoreDumpWarnings) TranslateCoreDump(string hiidJson,
        int esPlatformTargetUid, byte[] coreDumpData, ValueFormat valueFormat = ValueFormat.UnitAndValue,
        bool indented = false)
    {
        // The Phoenix format is converted to its HAL counterpart and unwrapped; without an
        // argument the format is UnitAndValue.
        return  coreDumpManager.TranslateCoreDump(hiidJson, esPlatformTargetUid, coreDumpData, valueFormat.ToHalType()!.Value, indented);
    }

    public string TranslateHiidData(System.Version hiidVersion, int esPlatformTargetUid, byte[] hiidData, bool indented = false)
    {
        return coreDumpManager.TranslateHiidData(hiidVersion, esPlatformTargetUid, hiidData, indented);
    }
}
