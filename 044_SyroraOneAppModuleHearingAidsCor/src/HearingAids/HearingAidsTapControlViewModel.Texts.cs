using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids;

// The tap control page's texts (045's page binds them), in the display language. The play/pause, volume,
// transparency, sound masking and change-program labels have no translation in the app's strings (077): their keys
// are named here as the screen's others are.
public sealed partial class HearingAidsTapControlViewModel
{
    private readonly ILocalizer _localizer;

    public string TextHearingAidsDoubleTap => _localizer.GetString(StringsKeys.HearingAids_TapControl_TapTwice);

    public string TextDoubleTapDescription => _localizer.GetString(StringsKeys.HearingAids_TapControl_HearingAidsTapControlDoubleTapText);

    public string TextHearingAidButtonControl => _localizer.GetString(StringsKeys.HearingAids_TapControl_MainFunction);

    public string TextStreamingDoubleTapControlText1 => _localizer.GetString(StringsKeys.HearingAids_TapControl_PlayingSound);

    public string TextHearingAidsStreamingViewString => _localizer.GetString(StringsKeys.RemoteControl_Equaliser_Streaming);

    public string TextTinnitusButtonControls => _localizer.GetString(StringsKeys.HearingAids_TapControl_TinnitusProgram);

    public string TextHearingAidsPlayAndPauseViewString => _localizer.GetString("HearingAids_TapControl_PlayAndPause");

    public string TextHearingAidsVolumeViewString => _localizer.GetString("HearingAids_TapControl_Volume");

    public string TextHearingAidsSwitchTransparencyViewString => _localizer.GetString("HearingAids_TapControl_SwitchTransparency");

    public string TextHearingAidsSoundMaskingButtonViewString => _localizer.GetString("HearingAids_TapControl_SoundMasking");

    public string TextHearingAidsSoundPlayAndPauseViewString => _localizer.GetString("HearingAids_TapControl_SoundPlayAndPause");

    public string TextHearingAidsSoundChangeProgramViewString => _localizer.GetString("HearingAids_TapControl_SoundChangeProgram");
}
