using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Specifies the device command prefix for contract and describes the functionalities.
/// </summary>
public sealed class ProgramControlServiceV2V0: UtlService
{
    /// <inheritdoc />
    public override string Name => "program_control";

    /// <inheritdoc />
    public override Version Version => new Version(2, 0);

    /// <inheritdoc />
    public override bool Required => true;

    /// <summary>
    /// Gets the 'program_id' key.
    /// </summary>
    public string ProgramIdKey => "program_id";

    /// <summary>
    /// Gets the 'name' key.
    /// </summary>
    public string NameKey => "name";

    /// <summary>
    /// Gets the 'info' key.
    /// </summary>
    public string InfoKey => "info";

    /// <summary>
    /// Gets the 'boostable' key.
    /// </summary>
    public string BoostableKey => "boostable";

    /// <summary>
    /// Gets the 'tinnitus' key.
    /// </summary>
    public string TinnitusKey => "tinnitus";

    /// <summary>
    /// Gets the 'mic' key.
    /// </summary>
    public string MicKey => "mic";

    /// <summary>
    /// Gets the 'category' key.
    /// </summary>
    public string CategoryKey => "category";

    /// <summary>
    /// Command name for querying the program info.
    /// </summary>
    public string GetProgramInfo => GetContractPath(".get_program_info");

    /// <summary>
    /// Command name for querying the active program.
    /// </summary>
    public string GetActiveProgram => GetContractPath(".get_active_program");

    /// <summary>
    /// Command name for setting the active program.
    /// </summary>
    public string SetActiveProgram => GetContractPath(".set_active_program");

    /// <summary>
    /// Command name for tracking the active program.
    /// </summary>
    public string ActiveProgramChanged => GetContractPath(".active_program_changed");

    /// <summary>
    /// Command name for tracking the active program info.
    /// </summary>
    public string ProgramInfoChanged => GetContractPath(".program_info_changed");

    /// <inheritdoc/>
    public override IReadOnlyList<string> Events => new[] { ActiveProgramChanged, ProgramInfoChanged };
}
