/*
 * Holds an action returned by a conversion together with its converted bytes. The data getters are
 * overridden to return those bytes from memory instead of sending commands, while the other
 * members still use ActionWrapper's pipe calls.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

/// <summary>
/// An action wrapper, that does support custom data
/// </summary>
public class ConvertedActionWrapper : ActionWrapper
{
    public byte[] PublicData { get; set; }

    public byte[] PrivateData { get; set; }

    public ConvertedActionWrapper(NamedPipeCommunication npc) : base(npc)
    {
    }

    public ConvertedActionWrapper(ConvertedActionDto a, NamedPipeCommunication npc) : base(a, npc)
    {
        PublicData = a.PublicData;
        PrivateData = a.PrivateData;
    }

    /// <summary>
    /// This returns an already completed task; the result is null if the DTO carried no data or the
    /// npc-only constructor was used.
    /// </summary>
    public override Task<byte[]> GetPublicData()
    {
        return Task.FromResult(PublicData);
    }

    public override Task<byte[]> GetPrivateData()
    {
        return Task.FromResult(PrivateData);
    }
}
