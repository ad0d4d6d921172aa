using System.ServiceModel;
using Version = System.Version;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros;

/// <summary>
/// Every read operation carries SkipQueue. SetCROSReception does not, so it is the only
/// state-changing call here.
/// </summary>
[ServiceContract]
public interface ICROSManager
{
    /// <summary>
    /// Checks if CROS is supported for the specified product family.
    /// </summary>
    /// <param name="family">Name of the product family</param>
    /// <param name="releasePackageVersion">Version of the release package used for fitting</param>
    /// <returns>True if CROS is supported, false if not</returns>
    [OperationContract]
    [SkipQueue]
    bool FamilySupportsCROS(string family, Version releasePackageVersion);
  
    /// <summary>
    /// Determines based on the given instrument if CROS is supported or not.
    /// </summary>
    /// <param name="instrument">Model of the instrument</param>
    /// <returns>True if CROS is supported, false if not</returns>
    [OperationContract]
    [SkipQueue]
    bool InstrumentSupportsCROS(HipcConfiguration instrument);

    /// <summary>
    /// Returns true, if CROS is selected
    /// </summary>
    /// <param name="fittingSessionId">ID of the fitting session</param>
    /// <returns>True if CROS is selected for both sides, false if not</returns>
    [OperationContract]
    [SkipQueue]
    bool GetCROSReception(string fittingSessionId);

    /// <summary>
    /// Returns true, if CROS is selected
    /// </summary>
    /// <param name="fittingSessionId">ID of the fitting session</param>
    /// <param name="side">The side for check selection</param>
    /// <returns>True if CROS is selected for the specifed side, false if not</returns>
    [OperationContract(Name = "GetCROSReceptionForSide")]
    [SkipQueue]
    bool GetCROSReception(string fittingSessionId, StrictSide side);

    /// <summary>
    /// Sets if CROS is used for the specified side: true=enabled, false=disabled.
    /// </summary>
    /// <param name="fittingSessionId">ID of the fitting session</param>
    /// <param name="side">The side for which CROS is set</param>
    /// <param name="enable">Enables CROS if true, disables if false</param>
    [OperationContract]
    void SetCROSReception(string fittingSessionId, StrictSide side, bool enable);
}
