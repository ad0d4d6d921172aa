/*
 * Handles a deep link by opening the My Profile flow. It acts only when the parameters are URL
 * parameters, the execution type is not OpenApp, and one slash-separated segment of the URL equals
 * the current platform's name. It returns true only after the flow's Start has completed.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.Contracts.Authentication;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.DeepLinks;

internal class MyProfileDeepLinkAction : IDeepLinkAction
{
    private readonly IMyProfileFacade _myProfileFacade;
    private readonly IDeviceInfo _deviceInfo;

    public MyProfileDeepLinkAction(
        IMyProfileFacade myProfileFacade,
        IDeviceInfo deviceInfo)
    {
        _myProfileFacade = myProfileFacade;
        _deviceInfo = deviceInfo;
    }

    public async Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters)
    {
        if (parameters is not UrlDeepLinkParameters urlParams)
        {
            return false;
        }

        if (parameters.ExecutionType == DeepLinkExecutionType.OpenApp)
        {
            return false;
        }

        var urlKeyword = _deviceInfo.GetPlatform().ToString();
        // Segments are compared whole and ignoring case. For a platform named iOS, "x/ios/y"
        // matches, but "x/iosapp/y" does not.
        var splitUrl = urlParams.Url.Split('/');
        var containsPlatform = Array.Exists(splitUrl, x => x.Equals(urlKeyword, StringComparison.OrdinalIgnoreCase));

        if (!containsPlatform)
        {
            return false;
        }

        await _myProfileFacade.Start();

        return true;
    }
}
