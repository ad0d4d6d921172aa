/*
 * Groups every value a message request needs behind one interface. Three members are asynchronous;
 * the rest return directly. The hearing instrument members repeat those of IHiParamsProvider.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.ParamProviders;

/// <summary>
/// The app, phone and hearing instrument values a message request carries.
/// </summary>
public interface IParamProvidersFacade
{
    string GetAppBrand();
    string GetAppVersion();
    Task<bool> GetHasAppleWatchAsync();
    Task<string> GetUserCountryAsync();
    string GetUserLanguage();
    string GetRunningPlatform();
    string GetOsVersion();
    string GetDeviceModel();
    string GetDeviceManufacturer();
    bool GetIsHfEnabled();
    bool GetIsIftttEnabled();
    string GetHearingInstrumentModel();
    string GetHearingInstrumentFirmware();
    string GetHearingInstrumentSoftware();
    string GetHearingInstrumentMarketingStyle();
    bool GetIsMyClinicEnabled();
    /// <summary>
    /// MarketingCommunicationService awaits this once and reads HasTva, NumberOfGenericPrograms and
    /// NumberOfTsgPrograms from that single result.
    /// </summary>
    Task<ProgramParams> GetProgramParamsAsync();
    string GetApplicationId();
}

/// <summary>
/// The hearing instrument values of a message request.
/// </summary>
public interface IHiParamsProvider
{
    bool GetIsHfEnabled();
    bool GetIsIftttEnabled();
    string GetHearingInstrumentModel();
    string GetHearingInstrumentFirmware();
    string GetHearingInstrumentSoftware();
    string GetHearingInstrumentMarketingStyle();
    bool GetIsMyClinicEnabled();
    Task<ProgramParams> GetProgramParamsAsync();
}
