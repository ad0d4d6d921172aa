/*
 * Enumerations for user interface configuration: the actions that can be assigned, the cases they
 * are assigned to, and the subset of actions that concern calls.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration
{
    public static class UserInterfaceConfigurationEnums
    {
        /// <summary>
        /// The three call-handling actions; the field always refers to the same array instance.
        /// </summary>
        public static readonly UserInterfaceAction[] CallValues = new UserInterfaceAction[] {
            UserInterfaceAction.AcceptCall,
            UserInterfaceAction.EndCall,
            UserInterfaceAction.RejectCall
        };

        public enum UserInterfaceAction
        {
            /// <summary>
            /// Being first, Undefined has value 0 and is what an uninitialized UserInterfaceAction
            /// field holds.
            /// </summary>
            Undefined,
            AcceptCall,
            EndCall,
            RejectCall,
            None,
            Enable,
            Disable,
            TerminateAuracast,
            VolumeUp,
            VolumeDown,
            ProgramUp,
            ProgramDown,
            Shutdown,
            FlightMode,
            Mute,
            Standard,
            Turnaround,
            Unset,
            Enabled,
            Disabled,
            Tap,
            TapToLdWithWindNoice,
            Tap_NToldWithWindNoice,
            AnsweringCalls,
            AdjustSupportModuleVolume,
            AdjustTinnitusReliefSetVolume,
            AdjustTinnitusVolume
        }

        public enum UserInterfaceCase
        {
            IncomingCall,
            OngoingCall,
            TapCallControl,
            Main,
            Streaming,
            Tinnitus,
            Auracast,
            TinnitusVolumeControlSetting,
            TapCall,
            IncomingContactCall,
            Tap,
            MainDoubleTap,
            StreamingTapControl,
            AuraCastTapControl,
            IncomingCallAnswering,
            OngoingCallSoundAdjustments,
        TinnitusTapControl,
        TinnitusVolumeControl,
            /// <summary>
            /// The implicit values above run from 0 to 17 (TinnitusVolumeControl is 17), so these
            /// explicit values continue without a gap; inserting a member above would shift the
            /// later implicit values and could duplicate 18.
            /// </summary>
            DoubleTapLcuc1 = 18,
            DoubleTapLcuc2 = 19,
            DoubleTapLcuc3 = 20,
            DoubleTapLcuc4 = 21,
            DoubleTapLcuc5 = 22,
            DoubleTapLcuc6 = 23,
            TsgVcConfig = 24
        }
    }
}
