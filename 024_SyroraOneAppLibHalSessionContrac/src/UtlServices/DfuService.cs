using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Contract (version 1.0) defining the DFU service.
/// </summary>
[Open]
public class DfuServiceV1V0 : UtlService
{
    /// <inheritdoc />
    public override string Name => "dfu_server";

    /// <inheritdoc />
    public override Version Version => new Version(1, 0);
    
    /// <inheritdoc/>
    public override bool Required => false;
    
    /// <inheritdoc />
    public override IReadOnlyList<string> Events => new List<string>();
}

/// <summary>
/// Contract (version 1.1) defining the DFU service.
/// </summary>
public sealed class DfuServiceV1V1 : DfuServiceV1V0
{
    /// <inheritdoc />
    public override Version Version => new Version(1, 1); // version bump
}
