namespace Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;

/// <summary>
/// The one measurement of the connection to the hearing instruments, shared by every step that
/// takes part in it.
/// </summary>
public static class ConnectivityPerformanceSensor
{
    public const string SensorName = "Tech.Connectivity";

    public static readonly Guid SensorId = new("5d7c3f0e-2f4b-4d0c-9a57-6f1a3c2b8e41");
}
