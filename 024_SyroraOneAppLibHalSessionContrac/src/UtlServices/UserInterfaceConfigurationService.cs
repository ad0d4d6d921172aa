using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Exposes commands for configuring the user interface in HI.
/// </summary>
public abstract class UserInterfaceConfigurationService : UtlService
{
    /// <inheritdoc />
    public override string Name => "user_interface_configuration";

    /// <inheritdoc />
    public override bool Required => false;

    /// <summary>
    /// Gets the command name for retrieving the UI configuration from the HI device.
    /// </summary>
    public abstract string GetConfiguration { get; }

    /// <summary>
    /// Gets the command name for setting the UI configuration to the HI device.
    /// </summary>
    public abstract string SetConfiguration { get; }

    /// <summary>
    /// Gets the command name for querying the device for UI configuration info.
    /// </summary>
    public abstract string GetInfo { get; }
}

/// <inheritdoc />
/// <remarks>
/// Version 1.0 of the user interface configuration service.
/// </remarks>
[Open]
public class UserInterfaceConfigurationServiceV1V0 : UserInterfaceConfigurationService
{
    /// <inheritdoc />
    public override Version Version => new(1, 0);

    /// <inheritdoc />
    public override string GetConfiguration => GetContractPath(".get_configuration");

    /// <inheritdoc />
    public override string SetConfiguration => GetContractPath(".set_configuration");

    /// <inheritdoc />
    public override string GetInfo => GetContractPath(".get_info");

    /// <inheritdoc />
    public override IReadOnlyList<string> Events => new List<string>();
}

/// <inheritdoc />
/// <remarks>
/// Version 2.0 of the user interface configuration service.
/// </remarks>
[Open]
public class UserInterfaceConfigurationServiceV2V0 : UserInterfaceConfigurationServiceV1V0
{
    /// <inheritdoc />
    public override Version Version => new(2, 0);
}
