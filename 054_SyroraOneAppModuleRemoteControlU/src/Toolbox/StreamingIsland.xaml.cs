/*
 * Shows which audio source is streaming, as a status label, a source-name label and a spinner
 * flag. A new StreamingSource value runs OnStreamingSourcePropertyChanged, which picks both label
 * texts and the spinner state from the source's runtime type, and for Auracast also from its
 * IsConnected flag.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.Toolbox
{
    public sealed partial class StreamingIsland : Grid
    {
        /// <summary>
        /// Every value set here, including from a binding, goes through
        /// OnStreamingSourcePropertyChanged, so the labels follow the source.
        /// </summary>
        [BindableProperty(typeof(StreamingSource), OnPropertyChanged = nameof(OnStreamingSourcePropertyChanged))]
        public static readonly BindableProperty StreamingSourceProperty;

        /// <summary>
        /// Set only by the change handler: true for a not-yet-connected Auracast source, false for
        /// anything else, null included.
        /// </summary>
        [BindableProperty(typeof(bool))]
        public static readonly BindableProperty IsSpinnerVisibleProperty;

        public StreamingIsland()
        {
            this.InitializeComponent();
        }

        private static void OnStreamingSourcePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Any bindable that is not a StreamingIsland is ignored.
            if (bindable is not StreamingIsland ownerInstance)
            {
                return;
            }

            // For example, an AuracastStreamingSource with IsConnected false turns the spinner on;
            // once a connected one is set, it turns off.
            ownerInstance.IsSpinnerVisible = ownerInstance.StreamingSource is AuracastStreamingSource { IsConnected: false };
            // Cases are tried top to bottom. A null or unmatched source changes neither label, so
            // the previous texts stay.
            switch (ownerInstance.StreamingSource)
            {
                case TvaStreamingSource tvaStreamingSource:
                    ownerInstance.SoundSourceStatus.Text = Strings.RemoteControl_ToolboxMore_SoundPlaying;
                    ownerInstance.SoundSourceName.Text = $"{Strings.RemoteControl_ToolboxMore_SoundSourceTvaEduMic} {tvaStreamingSource.Name}";
                    break;
                case ConnectClipStreamingSource:
                    ownerInstance.SoundSourceStatus.Text = Strings.RemoteControl_ToolboxMore_SoundPlaying;
                    ownerInstance.SoundSourceName.Text = Strings.RemoteControl_ToolboxMore_SoundSourceConnectClip;
                    break;
                case RemoteMicStreamingSource:
                    ownerInstance.SoundSourceStatus.Text = Strings.RemoteControl_ToolboxMore_SoundPlaying;
                    ownerInstance.SoundSourceName.Text = Strings.RemoteControl_ToolboxMore_SoundSourceRemoteMic;
                    break;
                // This case must stay above the general Auracast case, or that case would catch
                // disconnected sources and show a name before connection.
                case AuracastStreamingSource { IsConnected: false }:
                    ownerInstance.SoundSourceStatus.Text = Strings.RemoteControl_ToolboxMore_SoundFrom;
                    ownerInstance.SoundSourceName.Text = Strings.RemoteControl_ToolboxMore_PreconnectionSoundSourceAuracast;
                    break;
                case AuracastStreamingSource auracastStreamingSource:
                    ownerInstance.SoundSourceStatus.Text = Strings.RemoteControl_ToolboxMore_SoundPlaying;
                    ownerInstance.SoundSourceName.Text = $"{Strings.RemoteControl_ToolboxMore_SoundSourceAuracast} {auracastStreamingSource.Name}";
                    break;
                case TinnitusStreamingSource:
                    ownerInstance.SoundSourceStatus.Text = Strings.RemoteControl_ToolboxMore_SoundPlaying;
                    ownerInstance.SoundSourceName.Text = Strings.RemoteControl_ToolboxMore_SoundSourceTinnitus;
                    break;
                // Checked last, so a source that matches an earlier type keeps that case's texts.
                case ActiveStreamingSource:
                    ownerInstance.SoundSourceStatus.Text = Strings.RemoteControl_ToolboxMore_SoundPlaying;
                    ownerInstance.SoundSourceName.Text = Strings.RemoteControl_ToolboxMore_SoundSourceActiveStreaming;
                    break;
            }
        }
    }
}
