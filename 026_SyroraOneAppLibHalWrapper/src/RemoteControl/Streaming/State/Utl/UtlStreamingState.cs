/*
 * Streaming state codes grouped by value range. 0x00–0x02 are Oble standard inputs, 0x08–0x19 are
 * Oble classic, TV and mic sources, and 0x80–0x88 are ABLE and ASHA devices. 0x90–0xA7 are EBLE
 * streams, 0xB0–0xBB are EBLE BIS streams, and 0xF9 and 0xFF stand alone.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Utl
{
    public enum UtlStreamingState
    {
        Oble_Std_HI_MISC_DAI = 0x00,
        Oble_Std_HI_MISC_TELECOIL = 0x01,
        Oble_Std_HI_MISC_JACK = 0x02,

        Oble_Classic_BT_HFP_NB = 0x08,
        Oble_Classic_BT_HFP_WB = 0x09,
        Oble_Classic_BT_A2DP = 0x0A,
        Oble_TV_Stereo = 0x10,
        Oble_TV_Mono = 0x11,
        Oble_TV_Surround = 0x12,
        Oble_MIC_Partner = 0x18,
        Oble_MIC_Table = 0x19,
        ABLE_1WAY_Device = 0x80,
        ABLE_2WAY_Device = 0x81,
        ASHA_Device = 0x88,
        /// <summary>
        /// Each EBLE category takes an even 1WAY value followed by the next odd 2WAY value.
        /// Category n, with Unspecified as 0, is therefore 0x90 + 2n and 0x91 + 2n, so Media (n =
        /// 2) gives 0x94 and 0x95.
        /// </summary>
        EBLE_Unspecified_1WAY = 0x90,
        EBLE_Unspecified_2WAY = 0x91,
        EBLE_Conversational_1WAY = 0x92,
        EBLE_Conversational_2WAY = 0x93,
        EBLE_Media_1WAY = 0x94,
        EBLE_Media_2WAY = 0x95,
        EBLE_Game_1WAY = 0x96,
        EBLE_Game_2WAY = 0x97,
        EBLE_Instructional_1WAY = 0x98,
        EBLE_Instructional_2WAY = 0x99,
        EBLE_Voice_Assistants_1WAY = 0x9A,
        EBLE_Voice_Assistants_2WAY = 0x9B,
        EBLE_Live_1WAY = 0x9C,
        EBLE_Live_2WAY = 0x9D,
        EBLE_Sound_Effects_1WAY = 0x9E,
        EBLE_Sound_Effects_2WAY = 0x9F,
        EBLE_Notifications_1WAY = 0xA0,
        EBLE_Notifications_2WAY = 0xA1,
        EBLE_Ringtone_1WAY = 0xA2,
        EBLE_Ringtone_2WAY = 0xA3,
        EBLE_Alerts_1WAY = 0xA4,
        EBLE_ALerts_2WAY = 0xA5,
        EBLE_Emergency_Alarm_1WAY = 0xA6,
        EBLE_Emergency_Alarm_2WAY = 0xA7,
        /// <summary>
        /// BIS codes follow the same category order with one value each, 0xB0 + n, so Media gives
        /// 0xB2.
        /// </summary>
        EBLE_BIS_Unspecified = 0xB0,
        EBLE_BIS_Conversational = 0xB1,
        EBLE_BIS_Media = 0xB2,
        EBLE_BIS_Game = 0xB3,
        EBLE_BIS_Instructional = 0xB4,
        EBLE_BIS_Voice_Assistants = 0xB5,
        EBLE_BIS_Live = 0xB6,
        EBLE_BIS_Sound_Effects = 0xB7,
        EBLE_BIS_Notifications = 0xB8,
        EBLE_BIS_Ringtone = 0xB9,
        EBLE_BIS_Alerts = 0xBA,
        EBLE_BIS_Emergency_Alarm = 0xBB,
        EBLE_BIS_Searching = 0xF9,
        /// <summary>
        /// None is 0xFF, not 0, so default(UtlStreamingState) is Oble_Std_HI_MISC_DAI.
        /// </summary>
        None = 0xFF
    }
}
