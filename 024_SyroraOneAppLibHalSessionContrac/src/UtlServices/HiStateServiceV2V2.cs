using System;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Version 2.2 of the HiState context service.
/// </summary>
public sealed class HiStateServiceV2V2 : HiStateServiceV2V0
{
    /// <inheritdoc />
    public override Version Version => new Version(2, 2);
}
