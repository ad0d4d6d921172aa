/*
 * Preference locations for remote assistance settings, each built from the shared RemoteAssistance
 * category and one element name, plus the toggle command name. Each const element string is paired
 * with a static readonly PreferencePath, so callers can use either the raw element or the ready
 * path.
 */
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.Application.RemoteAssistance;

public static class RemoteAssistanceConstants
{
    public const string PathCategory = "RemoteAssistance";

    public const string PathElementIsRemoteAssistanceEnabled = "RemoteAssistanceToggleEnabled";

    /// <summary>
    /// Static readonly rather than const because PreferencePath is built with an object
    /// initializer; each path is created once during static initialization of the class.
    /// </summary>
    public static readonly PreferencePath FullPathIsRemoteAssistanceEnabled = new PreferencePath
    {
        Category = PathCategory,
        Element = PathElementIsRemoteAssistanceEnabled,
    };

    public const string PathElementPreferredCamera = "PreferredCameraName";

    public static readonly PreferencePath FullPathPreferredCameraName = new PreferencePath
    {
        Category = PathCategory,
        Element = PathElementPreferredCamera,
    };

    public const string PathElementPreferredMicrophone = "PreferredMicrophoneName";

    public static readonly PreferencePath FullPathPreferredMicrophoneName = new PreferencePath
    {
        Category = PathCategory,
        Element = PathElementPreferredMicrophone,
    };

    public const string PathElementVideoBackgroundBlurEnabled = "VideoBackgroundBlurEnabled";

    public static readonly PreferencePath FullPathVideoBackgroundBlurEnabled = new PreferencePath
    {
        Category = PathCategory,
        Element = PathElementVideoBackgroundBlurEnabled,
    };

    public const string PathElementIsMicrophoneMuted = "IsMicrophoneMuted";

    public static readonly PreferencePath FullPathIsMicrophoneMuted = new PreferencePath
    {
        Category = PathCategory,
        Element = PathElementIsMicrophoneMuted,
    };

    public const string PathElementIsCameraDisabled = "IsCameraDisabled";

    public static readonly PreferencePath FullPathIsCameraDisabled = new PreferencePath
    {
        Category = PathCategory,
        Element = PathElementIsCameraDisabled,
    };

    public const string PathElementInstallationId = "RemoteAssistanceInstallationId";

    /// <summary>
    /// Named InstallationIdPreferencePath instead of following the FullPath prefix, yet built from
    /// the same category-plus-element pattern.
    /// </summary>
    public static readonly PreferencePath InstallationIdPreferencePath = new PreferencePath
    {
        Category = PathCategory,
        Element = PathElementInstallationId,
    };

    /// <summary>
    /// Name of the command that toggles remote assistance mode; kept here rather than in
    /// RemoteAssistanceCommandNames and uses the "RemoteAssistanceMode." prefix.
    /// </summary>
    public const string ToggleCommandName = "RemoteAssistanceMode.ExecuteToggle";
}
