using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Specifies the device command prefix for contract and describes the functionalities.
/// </summary>
public abstract class UtlService
{
    /// <summary>
    /// Gets the name of the service.
    /// </summary>
    public abstract string Name { get; }

    /// <summary>
    /// Gets the version of the service.
    /// </summary>
    public abstract Version Version { get; }

    /// <summary>
    /// Gets a value indicating whether device must support the service.
    /// </summary>
    public abstract bool Required { get; }

    /// <summary>
    /// Gets a list of supported events from the devices.
    /// </summary>
    public abstract IReadOnlyList<string> Events { get; }

    /// <summary>
    /// Get a contract path by concatenating the service name and path.
    /// </summary>
    /// <param name="path">The contract command</param>
    /// <returns>The service path</returns>
    protected string GetContractPath(string path)
        => Name + path;
}
