/*
 * Maps a toolbox item's feature type to the automation id, icon resource name and display name
 * that the remote-control toolbox shows for it. Most names come from the translated strings. The
 * mute entry's name depends on an optional volume source, and the tinnitus equaliser uses the
 * item's own Name. A feature type without an arm throws instead of falling back to a default.
 */
using System;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.RemoteControl.UI.Toolbox
{
    public static class FeatureTypeExtensions
    {
        /// <summary>
        /// Returns the tuple in the order (automationId, imagePath, name). The compact view reads
        /// the first two and discards the name, and it passes no volume source. Example: for
        /// FeatureType.VolumeMute with volumeSource left null, the name comes back empty. Any
        /// FeatureType value not listed raises InvalidOperationException, so each new feature type
        /// needs an arm here before an item of that type reaches the UI.
        /// </summary>
        public static (string? automationId, string? imagePath, string name) GetUiProperties(this ToolboxItem self, VolumeSource? volumeSource = null) =>
            self.FeatureType switch
            {
                // These strings are mapped to the .svg name and are the source of truth
                FeatureType.StreamingEqualiser => ("RemoteControl_SoundControlView_StreamingEqualiser_IconButton", "icon_sound_equalizer_SVG", Strings.RemoteControl_ToolboxItem_StreamingEqualiser),
                FeatureType.MicEqualiser => ("RemoteControl_SoundControlView_MicEqualiser_IconButton", "icon_surrounding_equaliser_SVG", Strings.RemoteControl_ToolboxItem_MicEqualiser),
                FeatureType.RemoteMicrophone => ("RemoteControl_SoundControlView_Mic_IconButton", "icon_i_mic_SVG", Strings.RemoteControl_ToolboxItem_RemoteMicrophone),
                FeatureType.SpeechBooster => ("RemoteControl_SoundControlView_SoundBooster_IconButton", "icon_sound_booster_SVG", Strings.RemoteControl_ToolboxItem_SpeechBooster),
                FeatureType.TinnitusModulation => ("RemoteControl_SoundControlView_TinnitusModulation_IconButton", "icon_tinnitus_modulation_SVG", Strings.RemoteControl_ToolboxItem_TinnitusModulation),
                FeatureType.VolumeOffsetSplit => ("RemoteControl_SoundControlView_VolumeMergedSplit_IconButton", "icon_unmerge_sound_controls_SVG", Strings.RemoteControl_ToolboxItem_Unmerge),
                FeatureType.VolumeMute => ("RemoteControl_SoundControlView_Mute_IconButton", "icon_mute_SVG", GetMuteName(volumeSource)),
                FeatureType.TinnitusEqualiser => ("RemoteControl_SoundControlView_TinnitusEqualiser_IconButton", "icon_tinnitus_sound_equalizer_SVG", self.Name),
                FeatureType.StreamingDevices => ("RemoteControl_SoundControlView_StreamingDevices_IconButton", "icon_external_device_SVG", Strings.RemoteControl_ToolboxItem_StreamingDevices),
                _ => throw new InvalidOperationException($"Unexpected {nameof(FeatureType)}: {self.FeatureType}")
            };

        /// <summary>
        /// Fills the shared mute format string with the label for the given source. A null or
        /// unlisted source yields an empty string rather than throwing.
        /// </summary>
        private static string GetMuteName(VolumeSource? volumeSource) => volumeSource switch
        {
            VolumeSource.Main => string.Format(Strings.RemoteControl_ToolboxItem_Mute, Strings.RemoteControl_ToolboxItemMute_SurroundingsType),
            VolumeSource.Streaming => string.Format(Strings.RemoteControl_ToolboxItem_Mute, Strings.RemoteControl_ToolboxItemMute_StreamingType),
            VolumeSource.Tinnitus => string.Format(Strings.RemoteControl_ToolboxItem_Mute, Strings.RemoteControl_ToolboxItemMute_TinnitusType),
            _ => string.Empty
        };
    }
}
