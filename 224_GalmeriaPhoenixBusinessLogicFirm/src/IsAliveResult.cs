/*
 * Holds version, timestamp and region name as settable string properties.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;

using System;

public class IsAliveResult
{
    public string Version { get; set; }

    public string Timestamp { get; set; }

    public string RegionName { get; set; }
}
