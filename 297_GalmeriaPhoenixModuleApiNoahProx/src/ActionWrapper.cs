/*
 * Represents one action reported by the proxy. Its properties are copied from an ActionDto, and it
 * keeps the NamedPipeCommunication the action came from. The archive, fast-view, public-data and
 * private-data getters each send a command keyed by this action's Id over that connection and
 * return the reply, so they read the remote side rather than the copied fields. Archived actions
 * come back as more ActionWrapper instances that share the same connection. The data getters are
 * virtual, so a subclass can serve bytes it already holds.
 */
using System.Linq;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

public class ActionWrapper : IAction
{
    private readonly NamedPipeCommunication npc;

    public System.DateTime ActionGroup { get; set; }

    public System.DateTime CreateDate { get; set; }

    public IDataType DataType { get; set; }

    public string Description { get; set; }

    public bool Hidden { get; set; }

    public int Id { get; set; }

    public System.DateTime LastModifiedDate { get; set; }

    public int ModuleId { get; set; }

    public int[] ReferencedActions { get; set; }

    /// <summary>
    /// This constructor leaves every property at its default, so Id stays 0 and the getters send
    /// actionId 0 until Id is set.
    /// </summary>
    public ActionWrapper(NamedPipeCommunication npc)
    {
        this.npc = npc;
    }

    public ActionWrapper(ActionDto a, NamedPipeCommunication npc) : this(npc)
    {
        ActionGroup = a.ActionGroup;
        CreateDate = a.CreateDate;
        DataType = a.DataType;
        Description = a.Description;
        Hidden = a.Hidden;
        Id = a.Id;
        LastModifiedDate = a.LastModifiedDate;
        ModuleId = a.ModuleId;
        ReferencedActions = a.ReferencedActions;
        // Guid has no setter, so this constructor is the only place it is assigned; the npc-only
        // constructor leaves it at its default.
        Guid = a.Guid;
    }

    public async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<IAction>> GetArchivedActions()
    {
        var command = new CommandDto
        {
            Command = CommandType.ActionGetArchivedActions,
            Arguments = { ["actionId"] = this.Id }
        };

        // The list keeps the order of the reply, and null entries stay null instead of being
        // wrapped.
        return (await this.npc.CallThatReturnsObject<System.Collections.Generic.IEnumerable<ActionDto>>(command)).Select(a => a != null ? new ActionWrapper(a, this.npc) : null).ToList();
    }

    public async System.Threading.Tasks.Task<IFastView> GetFastView()
    {
        var command = new CommandDto
        {
            Command = CommandType.ActionGetFastView,
            Arguments = { ["actionId"] = this.Id }
        };

        return await this.npc.CallThatReturnsObject<IFastView>(command);
    }

    public virtual async System.Threading.Tasks.Task<byte[]> GetPublicData()
    {
        var command = new CommandDto
        {
            Command = CommandType.ActionGetPublicData,
            Arguments = { ["actionId"] = this.Id }
        };

        return await this.npc.CallThatReturnsObject<byte[]>(command);
    }

    public virtual async System.Threading.Tasks.Task<byte[]> GetPrivateData()
    {
        var command = new CommandDto
        {
            Command = CommandType.ActionGetPrivateData,
            Arguments = { ["actionId"] = this.Id }
        };

        return await this.npc.CallThatReturnsObject<byte[]>(command);
    }

    public System.Guid Guid { get; }

    /// <summary>
    /// ActionWrapper does not support Copy. Both, original and copy would refer to the same action on the server side, but there is no change tracking, so they would overwrite each other eventually.
    /// Therefore, we will simply return this here.
    /// </summary>
    public IAction Copy() => this;
}
