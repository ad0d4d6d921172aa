// The remote control's strings its views read that the designer files lack (keys as in 077 StringsKeys), read like the other designer properties.
namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        /// <summary>
        /// Every getter here looks up, on each read, the resource named exactly as the property,
        /// with resourceCulture as the culture. When that culture is null, ResourceManager uses the
        /// current UI culture.
        /// </summary>
        public static string RemoteControl_AuracastCouldntJoin_Body {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastCouldntJoin_Body", resourceCulture);
            }
        }

        /// <summary>
        /// The encrypted variant is its own key, so the caller picks between the two bodies. This
        /// class holds no logic to choose.
        /// </summary>
        public static string RemoteControl_AuracastCouldntJoinEncrypted_Body {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastCouldntJoinEncrypted_Body", resourceCulture);
            }
        }

        /// <summary>
        /// The ToolboxMore keys begin here. Properties are not in key order in this part, which has
        /// no effect because each key is found by name.
        /// </summary>
        public static string RemoteControl_ToolboxMore_SoundPlaying {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundPlaying", resourceCulture);
            }
        }

        /// <summary>
        /// Each sound source has a separate key ending in its source name. Nothing here looks a
        /// string up by a source value.
        /// </summary>
        public static string RemoteControl_ToolboxMore_SoundSourceTvaEduMic {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundSourceTvaEduMic", resourceCulture);
            }
        }

        public static string RemoteControl_ToolboxMore_SoundSourceConnectClip {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundSourceConnectClip", resourceCulture);
            }
        }

        public static string RemoteControl_ToolboxMore_SoundSourceRemoteMic {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundSourceRemoteMic", resourceCulture);
            }
        }

        /// <summary>
        /// Like the others, this returns only the stored text. Any formatting or joining with other
        /// strings happens in the code that reads it.
        /// </summary>
        public static string RemoteControl_ToolboxMore_SoundFrom {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundFrom", resourceCulture);
            }
        }

        /// <summary>
        /// This key is distinct from the SoundSourceAuracast key that follows, so their texts can
        /// differ even though both names end the same way.
        /// </summary>
        public static string RemoteControl_ToolboxMore_PreconnectionSoundSourceAuracast {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_PreconnectionSoundSourceAuracast", resourceCulture);
            }
        }

        /// <summary>
        /// Read the same way as its preconnection counterpart above, but under a different key.
        /// </summary>
        public static string RemoteControl_ToolboxMore_SoundSourceAuracast {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundSourceAuracast", resourceCulture);
            }
        }

        public static string RemoteControl_ToolboxMore_SoundSourceTinnitus {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundSourceTinnitus", resourceCulture);
            }
        }

        public static string RemoteControl_ToolboxMore_SoundSourceActiveStreaming {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxMore_SoundSourceActiveStreaming", resourceCulture);
            }
        }

        /// <summary>
        /// This Subtitle for the couldn't-join case sits apart from its Body key at the top. The
        /// two are linked only by the shared key prefix.
        /// </summary>
        public static string RemoteControl_AuracastCouldntJoin_Subtitle {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastCouldntJoin_Subtitle", resourceCulture);
            }
        }

        /// <summary>
        /// Body1 is read by that exact name, so each further numbered body needs its own property.
        /// </summary>
        public static string RemoteControl_AuracastCouldntReconnect_Body1 {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastCouldntReconnect_Body1", resourceCulture);
            }
        }

        /// <summary>
        /// Broadcast and Disconnect share the AuracastDisconnect prefix but are looked up one by
        /// one.
        /// </summary>
        public static string RemoteControl_AuracastDisconnect_Broadcast {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastDisconnect_Broadcast", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastDisconnect_Disconnect {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastDisconnect_Disconnect", resourceCulture);
            }
        }

        /// <summary>
        /// The Title and Description of the invalid-code case are separate keys and are read
        /// independently.
        /// </summary>
        public static string RemoteControl_AuracastInvalidCode_Description {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastInvalidCode_Description", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastInvalidCode_Title {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastInvalidCode_Title", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastJoin_Broadcast {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastJoin_Broadcast", resourceCulture);
            }
        }

        /// <summary>
        /// Join and JoinBroadcast are different keys. A slip between the two names gives the other
        /// entry's text, or null, and nothing fails at build time.
        /// </summary>
        public static string RemoteControl_AuracastJoin_Join {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastJoin_Join", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastJoin_JoinBroadcast {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastJoin_JoinBroadcast", resourceCulture);
            }
        }

        /// <summary>
        /// The instructions and title for QR scanning are two keys, each read on its own get.
        /// </summary>
        public static string RemoteControl_AuracastQrScan_ScanQRCodeInstructions {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastQrScan_ScanQRCodeInstructions", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastQrScan_ScanQRCodeTitle {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastQrScan_ScanQRCodeTitle", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastTurnOffSounds_Description {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastTurnOffSounds_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Step1 and Step2 are numbered keys. The number is part of the name and is not computed,
        /// so steps are read one property at a time.
        /// </summary>
        public static string RemoteControl_AuracastTurnOffSounds_Step1 {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastTurnOffSounds_Step1", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastTurnOffSounds_Step2 {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastTurnOffSounds_Step2", resourceCulture);
            }
        }

        public static string RemoteControl_AuracastTurnOffSounds_Title {
            get {
                return ResourceManager.GetString("RemoteControl_AuracastTurnOffSounds_Title", resourceCulture);
            }
        }

        /// <summary>
        /// From here on the keys share the RemoteControl_Auracast_ prefix. The property name still
        /// spells the full key.
        /// </summary>
        public static string RemoteControl_Auracast_AuracastPageTitle {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_AuracastPageTitle", resourceCulture);
            }
        }

        public static string RemoteControl_Auracast_ContainerTitle {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_ContainerTitle", resourceCulture);
            }
        }

        public static string RemoteControl_Auracast_HighPriorityStreamText {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_HighPriorityStreamText", resourceCulture);
            }
        }

        /// <summary>
        /// JoiningBroadcastSubtitle and JoiningBroadcastText are two separate entries, so both can
        /// be shown at once.
        /// </summary>
        public static string RemoteControl_Auracast_JoiningBroadcastSubtitle {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_JoiningBroadcastSubtitle", resourceCulture);
            }
        }

        public static string RemoteControl_Auracast_JoiningBroadcastText {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_JoiningBroadcastText", resourceCulture);
            }
        }

        /// <summary>
        /// NearbyBroadcasts and NoBroadcastsFound are separate entries. Choosing which one to show
        /// is up to the caller.
        /// </summary>
        public static string RemoteControl_Auracast_NearbyBroadcasts {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_NearbyBroadcasts", resourceCulture);
            }
        }

        /// <summary>
        /// A key with no resource entry for the culture gives null from GetString rather than an
        /// exception, so a view bound to it may show nothing.
        /// </summary>
        public static string RemoteControl_Auracast_NoBroadcastsFound {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_NoBroadcastsFound", resourceCulture);
            }
        }

        public static string RemoteControl_Auracast_ReconnectingText {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_ReconnectingText", resourceCulture);
            }
        }

        public static string RemoteControl_Auracast_UseGuide {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_UseGuide", resourceCulture);
            }
        }

        /// <summary>
        /// This is the last getter. A new key needs a property whose name equals its string
        /// literal, as every getter in this file has, or XAML that reads by property name will not
        /// reach it.
        /// </summary>
        public static string RemoteControl_Auracast_Volume {
            get {
                return ResourceManager.GetString("RemoteControl_Auracast_Volume", resourceCulture);
            }
        }
    }
}
