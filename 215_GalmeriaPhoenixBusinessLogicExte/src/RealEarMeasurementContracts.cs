using System.Runtime.Serialization;
using System.ServiceModel;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    /// <summary>
    /// The default REM trimmer settings a program starts from (names from 214's RemFeatureHelper and the REM settings
    /// view: speech in quiet is the speech preset, speech in noise the noise preset).
    /// </summary>
    [DataContract]
    public enum RealEarMeasurementDefaultSetting
    {
        [EnumMember] Speech = 0,
        [EnumMember] Noise = 1,
        [EnumMember] AutoFit = 2,
        [EnumMember] SpeechInQuiet = Speech,
        [EnumMember] SpeechInNoise = Noise,
        // The two presets 179's RemSettingsViewModelOld offers (own values; their names are its resource-key parts)
        [EnumMember] Starter = 3,
        [EnumMember] Original = 4,
        // 179's Verifit view model activates REM with the default drip tip (own value)
        [EnumMember] DefaultDripTip = 5,
    }

    /// <summary>
    /// Contract of the real-ear measurement manager (written from its implementation, 214's RealEarMeasurementManager,
    /// and its caller, the REM settings view model).
    /// </summary>
    [ServiceContract]
    public interface IRealEarMeasurementManager
    {
        [OperationContract(IsOneWay = true)]
        void Activate(string fittingSessionId, ProgramSlot programSlot, RealEarMeasurementDefaultSetting defaultRemSetting);

        [OperationContract(IsOneWay = true)]
        void Deactivate(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void SetDefaultRemSettings(string fittingSessionId, ProgramSlot programSlot, RealEarMeasurementDefaultSetting defaultRemSetting);

        [OperationContract(IsOneWay = true)]
        void RestoreSessionData(string sourceSessionId, string destinationSessionId);
    }
}
