// The hearing aids screens' strings code and XAML read that the designer files lack (keys as in 077 StringsKeys), read like the other designer properties.
namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        /// <summary>
        /// Each property here reads its string afresh on every get. It passes its own name as the
        /// resource key and resourceCulture as the culture. The property caches nothing, so every
        /// read runs the lookup again with whatever culture resourceCulture holds then.
        /// </summary>
        public static string BatteryNotification_FiftyPercentLeftInLeftHiDescription {
            get {
                // The key literal must match a resource name exactly. ResourceManager.GetString
                // gives null rather than an exception for a key that has no matching resource.
                return ResourceManager.GetString("BatteryNotification_FiftyPercentLeftInLeftHiDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Left and right are separate keys, so a caller picks the side by choosing the property.
        /// No parameter selects it.
        /// </summary>
        public static string BatteryNotification_FiftyPercentLeftInRightHiDescription {
            get {
                return ResourceManager.GetString("BatteryNotification_FiftyPercentLeftInRightHiDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Disposable and rechargeable descriptions are two keys. Choosing between them is left to
        /// the code that reads these properties.
        /// </summary>
        public static string BatteryNotification_LowBatteryDisposableDescription {
            get {
                return ResourceManager.GetString("BatteryNotification_LowBatteryDisposableDescription", resourceCulture);
            }
        }

        public static string BatteryNotification_LowBatteryRechargeableDescription {
            get {
                return ResourceManager.GetString("BatteryNotification_LowBatteryRechargeableDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The thirty percent pair follows the same left and right key pattern as the fifty percent
        /// pair above.
        /// </summary>
        public static string BatteryNotification_ThirtyPercentLeftInLeftHiDescription {
            get {
                return ResourceManager.GetString("BatteryNotification_ThirtyPercentLeftInLeftHiDescription", resourceCulture);
            }
        }

        public static string BatteryNotification_ThirtyPercentLeftInRightHiDescription {
            get {
                return ResourceManager.GetString("BatteryNotification_ThirtyPercentLeftInRightHiDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Twenty percent is the last of the three level pairs. That makes six level keys in all:
        /// fifty, thirty and twenty, each for left and right.
        /// </summary>
        public static string BatteryNotification_TwentyPercentLeftInLeftHiDescription {
            get {
                return ResourceManager.GetString("BatteryNotification_TwentyPercentLeftInLeftHiDescription", resourceCulture);
            }
        }

        public static string BatteryNotification_TwentyPercentLeftInRightHiDescription {
            get {
                return ResourceManager.GetString("BatteryNotification_TwentyPercentLeftInRightHiDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The tap control keys start here and share the HearingAids_TapControl_ prefix. The
        /// property name again equals the key string.
        /// </summary>
        public static string HearingAids_TapControl_AcceptCall {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_AcceptCall", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_AdjustReliefSoundsVolume {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_AdjustReliefSoundsVolume", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_DeclineCall {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_DeclineCall", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_EndBroadcast {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_EndBroadcast", resourceCulture);
            }
        }

        /// <summary>
        /// AcceptCall, DeclineCall and EndCall are three separate keys, and none is derived from
        /// another.
        /// </summary>
        public static string HearingAids_TapControl_EndCall {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_EndCall", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_FlightMode {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_FlightMode", resourceCulture);
            }
        }

        /// <summary>
        /// HandlingCalls is read like the call actions beside it, from its own resource entry.
        /// </summary>
        public static string HearingAids_TapControl_HandlingCalls {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_HandlingCalls", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_LeftHiDisconnected {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_LeftHiDisconnected", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_MuteSurroundings {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_MuteSurroundings", resourceCulture);
            }
        }

        /// <summary>
        /// The None entry is a resource string like the rest. This getter returns no empty or null
        /// default of its own.
        /// </summary>
        public static string HearingAids_TapControl_None {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_None", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_ProgramDown {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_ProgramDown", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_ProgramUp {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_ProgramUp", resourceCulture);
            }
        }

        /// <summary>
        /// This pairs with LeftHiDisconnected. The two sides are distinct keys and are read
        /// independently.
        /// </summary>
        public static string HearingAids_TapControl_RightHiDisconnected {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_RightHiDisconnected", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_Shutdown {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_Shutdown", resourceCulture);
            }
        }

        /// <summary>
        /// The title key sits among the action keys in key order. Property order has no effect on
        /// lookup.
        /// </summary>
        public static string HearingAids_TapControl_Title {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_Title", resourceCulture);
            }
        }

        /// <summary>
        /// Relief sounds, surroundings volume and volume each have their own turn-down and turn-up
        /// keys, six in all across this and the following properties.
        /// </summary>
        public static string HearingAids_TapControl_TurnDownReliefSounds {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_TurnDownReliefSounds", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_TurnDownSurroundingsVolume {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_TurnDownSurroundingsVolume", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_TurnDownVolume {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_TurnDownVolume", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_TurnUpReliefSounds {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_TurnUpReliefSounds", resourceCulture);
            }
        }

        public static string HearingAids_TapControl_TurnUpSurroundingsVolume {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_TurnUpSurroundingsVolume", resourceCulture);
            }
        }

        /// <summary>
        /// This is the last getter here. A new key needs a property whose name and string literal
        /// are identical, as every one above has.
        /// </summary>
        public static string HearingAids_TapControl_TurnUpVolume {
            get {
                return ResourceManager.GetString("HearingAids_TapControl_TurnUpVolume", resourceCulture);
            }
        }
    }
}
