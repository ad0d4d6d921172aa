/*
 * Asks the user for the password of an encrypted broadcast through popup prompts. It repeats with
 * a retry prompt until the input is valid or empty.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.MauiPopups;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastPasswordProvider : IAuracastPasswordProvider
{
    private readonly IMauiPopupsService _mauiPopupsService;
    private readonly ILocalizer _localizer;

    public AuracastPasswordProvider(IMauiPopupsService mauiPopupsService, ILocalizer localizer)
    {
        _mauiPopupsService = mauiPopupsService;
        _localizer = localizer;
    }

    public async Task<string?> GetPasswordAsync(string sourceName)
    {
        var password = await ShowEncryptedBroadcastPromptAsync(sourceName);
        // Empty or whitespace input ends the loop with null. This check comes before the length
        // check, so four spaces count as giving up. Otherwise 4 to 16 characters pass: "abc"
        // brings up the retry prompt, and "abcd" is returned.
        while (true)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                return null;
            }

            if (password.Length is >= 4 and <= 16)
            {
                return password;
            }

            password = await ShowEncryptedBroadcastPromptValidationAsync();
        }
    }

    private Task<string?> ShowEncryptedBroadcastPromptAsync(string sourceName)
    {
        return _mauiPopupsService.DisplayPromptAsync(
            _localizer.GetString("RemoteControl_Auracast_EncryptedBroadcastPrompt_Title"),
            string.Format(_localizer.GetString("RemoteControl_Auracast_EncryptedBroadcastPrompt_Message"), sourceName),
            _localizer.GetString("Common_Ok"),
            _localizer.GetString("Common_Cancel"),
            _localizer.GetString("RemoteControl_Auracast_EncryptedBroadcastPrompt_Placeholder"));
    }

    /// <summary>
    /// Unlike the first prompt, the retry text names no source, so its message needs no formatting.
    /// </summary>
    private Task<string?> ShowEncryptedBroadcastPromptValidationAsync()
    {
        return _mauiPopupsService.DisplayPromptAsync(
            _localizer.GetString("RemoteControl_Auracast_EncryptedBroadcastPrompt_Title_Retry"),
            _localizer.GetString("RemoteControl_Auracast_EncryptedBroadcastPrompt_Message_Retry"),
            _localizer.GetString("Common_Ok"),
            _localizer.GetString("Common_Cancel"),
            _localizer.GetString("RemoteControl_Auracast_EncryptedBroadcastPrompt_Placeholder"));
    }
}
