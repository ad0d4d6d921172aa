using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.Verifit;

/// <summary>
/// Verifit Support Interface
/// </summary>
public interface IVerifitSupport
{
    /// <summary>
    /// Check if the Verifit Module is selected into the application based on current preferences
    /// </summary>
    /// <param name="preferenceManager">The Preferences Manager</param>
    /// <returns>True if Verifit is selected</returns>
    bool IsVerifitSelectedInPreferences(IPreferenceManager preferenceManager);

    /// <summary>
    /// Get the Key of the Graphic Ressource for the device depending on the measurement method
    /// </summary>
    /// <param name="deviceInfo">The Device Information</param>
    /// <param name="method">The Method</param>
    /// <returns>The Ressource Key</returns>
    string MeasurementGraphicKey(DeviceInfo deviceInfo, MeasurementMethod method);

    /// <summary>
    /// Check if Device and Method could run Speech mapping in best case
    /// </summary>
    /// <param name="deviceInfo">The Device Information</param>
    /// <param name="method">The Method</param>
    /// <returns>True if the method can run both measurement</returns>
    public bool CanRunBothMeasurement(DeviceInfo deviceInfo, MeasurementMethod method);

    /// <summary>
    /// Close the floating graphs with a given name.
    /// </summary>
    /// <param name="floatingGraphName">The name of the floating graph.</param>
    void CloseFloatingGraphs(string floatingGraphName);

    /// <summary>
    /// True if Wizard Measurement still running.
    /// </summary>
    public bool IsMeasuringOrConnecting { get; }

    /// <summary>
    /// True if Wizard Service is connected.
    /// </summary>
    public bool IsConnected { get; }

    /// <summary>
    /// Returns a value indicating whether we are in simulation mode
    /// </summary>
    bool IsInSimulationMode();
}
