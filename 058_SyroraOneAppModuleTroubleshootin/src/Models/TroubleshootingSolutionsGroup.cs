namespace Syrora.OneApp.Module.Troubleshooting.Core.Models;

/// <summary>
/// The issues the troubleshooting screens offer a group of solutions for (the issue page's title and notice are
/// chosen by it).
/// </summary>
public enum TroubleshootingSolutionsGroup
{
    GeneralConnectivityIssues,
    RepeatingStreamingBreaks,
    OneHearingAidDisconnectedFromTheApp,
    OneHearingAidNotStreaming,
    GeneralIncludeAllSolutionsForDebugging,
    GeneralStreamingIssuesOnly,
    PhoneInterruptsTV,
    TvSoundsOffOn,
    AppSwitchingPrograms,
    TvSoundTooLoud
}
