/*
 * Turns a configured tap-control UserInterfaceAction into its localized label from Strings. The
 * static mapping is shared. The single-value converter here calls it, and the tinnitus
 * multi-converter uses it as its fallback. Conversion runs one way only.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using System;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters
{
    public static class DoubleTapActionToTranslationMappings
    {
        /// <summary>
        /// Returns null for a null or non-action value and for any action not listed below. Callers
        /// must therefore accept a null label. AnsweringCalls and AcceptCall map to different
        /// strings even though both concern calls.
        /// </summary>
        public static Object? MapDoubleTapActionToTranslation(Object? value)
        {
            if (value is UserInterfaceConfigurationEnums.UserInterfaceAction configuredAction)
                return configuredAction switch {
                    UserInterfaceConfigurationEnums.UserInterfaceAction.AnsweringCalls => Strings.HearingAids_TapControl_HandlingCalls,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeDown => Strings.HearingAids_TapControl_TurnDownVolume,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeUp => Strings.HearingAids_TapControl_TurnUpVolume,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.ProgramDown => Strings.HearingAids_TapControl_ProgramDown,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.ProgramUp => Strings.HearingAids_TapControl_ProgramUp,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.AcceptCall => Strings.HearingAids_TapControl_AcceptCall,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.EndCall => Strings.HearingAids_TapControl_EndCall,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.TerminateAuracast => Strings.HearingAids_TapControl_EndBroadcast,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.RejectCall => Strings.HearingAids_TapControl_DeclineCall,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.Mute => Strings.HearingAids_TapControl_MuteSurroundings,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.FlightMode => Strings.HearingAids_TapControl_FlightMode,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.Shutdown => Strings.HearingAids_TapControl_Shutdown,
                    UserInterfaceConfigurationEnums.UserInterfaceAction.Disabled => Strings.HearingAids_TapControl_None,
                    _ => null,
                };
            return null;
        }

    }
    public sealed class DoubleTapActionToTranslationConverter : IValueConverter
    {
        public Object? Convert(Object? value, Type targetType, Object? parameter, System.Globalization.CultureInfo culture)
        {
            // GetType() on a null value yields null, which differs from the enum type, so null
            // input returns null here before mapping. Only a boxed UserInterfaceAction gets
            // through.
            if (value?.GetType() != typeof(UserInterfaceConfigurationEnums.UserInterfaceAction))
                return null;
            return DoubleTapActionToTranslationMappings.MapDoubleTapActionToTranslation(value);
        }

        /// <summary>
        /// Labels cannot be turned back into actions, so any two-way binding that writes back fails
        /// with NotSupportedException.
        /// </summary>
        public Object ConvertBack(Object? value, Type targetType, Object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("One-way converter");
        }
    }
}
