/*
 * WCF contract for spoken notifications on one side of a medium connection. It reads and sets the
 * selected language, reads and writes the settings, checks availability from an instrument
 * version, and starts a demo by notification name.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [ServiceContract]
    public interface ISpokenNotificationUtlService
    {
        [OperationContract]
        Task<string> GetSelectedLanguageAsync(MediumConnectionSession sessionData, StrictSide side);

        [OperationContract]
        Task<bool> SetLanguageAsync(MediumConnectionSession sessionData, StrictSide side, string language);

        [OperationContract]
        Task<SpokenNotificationSettingsData> GetConfigurationAsync(MediumConnectionSession mediumSessionData, StrictSide side);

        [OperationContract]
        Task<bool> SetConfigurationAsync(MediumConnectionSession mediumSessionData, StrictSide side, SpokenNotificationSettingsData spokenNotificationSettings);

        /// <summary>
        /// This is the only synchronous operation. It takes an instrument version rather than a
        /// connection session.
        /// </summary>
        [OperationContract]
        bool IsSpokenNotificationAvailable(System.Version instrumentVersion, StrictSide side);

        [OperationContract]
        Task<bool> StartSpokenDemo(MediumConnectionSession mediumConnection, StrictSide side, string notificationName);
    }
}
