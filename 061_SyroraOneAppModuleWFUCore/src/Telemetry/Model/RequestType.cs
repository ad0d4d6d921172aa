/*
 * Three telemetry kinds, numbered explicitly so their values stay fixed if members are reordered.
 */
namespace Syrora.OneApp.Module.WFU.Core.Telemetry.Model;

public enum RequestType
{
    Started = 0,
    Ended = 1,
    Failed = 2
}
