/*
 * Implements INewAction as a settable holder whose Get and Set methods only read and write its own
 * properties. Data set through the interface therefore lives in PublicData, PrivateData, FastView
 * and ReferencedActions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class NewActionDto : INewAction
{
    public DateTime ActionGroup { get; set; }

    public IDataType DataType { get; set; } = null!;

    public string Description { get; set; } = null!;

    public bool Hidden { get; set; }

    public int[]? ReferencedActions { get; set; }

    public byte[]? PrivateData { get; set; }

    public byte[]? PublicData { get; set; }

    public FastViewDto? FastView { get; set; }

    public Task<IReadOnlyList<IAction>> GetArchivedActions() => throw new NotImplementedException();

    /// <summary>
    /// Casts FastView to IFastView; if SetFastView was never called and FastView was not set, the
    /// task's result is null.
    /// </summary>
    public Task<IFastView> GetFastView() => Task.FromResult((IFastView)FastView!);

    public byte[]? GetPrivateData() => PrivateData;

    public byte[]? GetPublicData() => PublicData;

    /// <summary>
    /// Replaces any earlier fast view with a new FastViewDto; the array is stored by reference, not
    /// copied.
    /// </summary>
    public void SetFastView(NoahFastViewDataFormat format, byte[] data) =>
        FastView = new FastViewDto { Data = data, Format = format };

    /// <summary>
    /// Stores the caller's array by reference, replacing any earlier value.
    /// </summary>
    public void SetReferencedActions(int[] referencedActions) => ReferencedActions = referencedActions;
}
