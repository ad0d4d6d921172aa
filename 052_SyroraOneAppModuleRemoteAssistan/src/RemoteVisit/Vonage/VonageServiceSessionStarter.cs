/*
 * Starts the video session after handing it the current camera and microphone permission state,
 * and reports the outcome as a bool instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public class VonageServiceSessionStarter : IVonageServiceSessionStarter
{
    private readonly IVonageService _vonageService;
    private readonly ICameraInfo _cameraInfo;
    private readonly IMicrophoneInfo _microphoneInfo;
    private readonly IAppLogger<VonageServiceSessionStarter> _appLogger;

    public VonageServiceSessionStarter(IVonageService vonageService, ICameraInfo cameraInfo, IMicrophoneInfo microphoneInfo, IAppLogger<VonageServiceSessionStarter> appLogger)
    {
        _vonageService = vonageService;
        _cameraInfo = cameraInfo;
        _microphoneInfo = microphoneInfo;
        _appLogger = appLogger;
    }

    public async Task<bool> TryStartSessionWithPermissionHandling()
    {
        try
        {
            // A session that is already started returns true at once, without rereading
            // permissions.
            if (_vonageService.IsSessionStarted)
            {
                return true;
            }

            var hasCameraPermission = await _cameraInfo.IsPermissionGranted();
            var hasMicrophonePermission = await _microphoneInfo.IsPermissionGranted();

            // Permissions are set before TryStartSessionAsync so the session starts with what the
            // device currently allows; camera and microphone are queried one after the other.
            _vonageService.SetPermissions(hasCameraPermission, hasMicrophonePermission);

            return await _vonageService.TryStartSessionAsync();
        }
        catch (Exception exception)
        {
            // Any exception, from a permission check or from the start itself, is logged and turns
            // into false.
            _appLogger.Error(exception, "Vonage exception", nameof(TryStartSessionWithPermissionHandling));
            return false;
        }
    }
}
