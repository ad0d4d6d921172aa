/*
 * Labels a tinnitus-related tap action from two bound UserInterfaceAction values. A volume
 * direction paired with a relief or surroundings target gets a combined label. Every other pair
 * falls back to the shared single-action mapping of the first value, so the second value is
 * ignored in that case.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.UI.Translations;
// using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Tinnitus; (no such namespace; nothing used from it)
using Microsoft.Maui.Controls;
using System;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters
{
    public sealed class DoubleTapTinnitusActionToTranslationConverter : IMultiValueConverter
    {
        public Object? Convert(Object?[]? values, Type targetType, Object? parameter, System.Globalization.CultureInfo culture)
        {
            // Both entries must be boxed UserInterfaceAction values. A null array, a count other
            // than two, or a null or differently typed entry yields null.
            if (values == null || values.Length != 2 || values[0]?.GetType() != typeof(UserInterfaceConfigurationEnums.UserInterfaceAction) || values[1]?.GetType() != typeof(UserInterfaceConfigurationEnums.UserInterfaceAction))
                return null;

            UserInterfaceConfigurationEnums.UserInterfaceAction ifLowerSound = (UserInterfaceConfigurationEnums.UserInterfaceAction)values[0]!;
            UserInterfaceConfigurationEnums.UserInterfaceAction ifHigherSound = (UserInterfaceConfigurationEnums.UserInterfaceAction)values[1]!;
            // Pairs are matched as (values[0], values[1]). Both volume directions with
            // AdjustTinnitusVolume share one label. A pair that is not listed, such as (VolumeUp,
            // Mute), yields the plain VolumeUp label. A first value with no mapping, such as
            // AdjustSupportModuleVolume, yields null.
            return (ifLowerSound, ifHigherSound) switch
            {
                (UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeUp, UserInterfaceConfigurationEnums.UserInterfaceAction.AdjustSupportModuleVolume) => Strings.HearingAids_TapControl_TurnUpSurroundingsVolume,
                (UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeDown, UserInterfaceConfigurationEnums.UserInterfaceAction.AdjustSupportModuleVolume) => Strings.HearingAids_TapControl_TurnDownSurroundingsVolume,
                (UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeUp, UserInterfaceConfigurationEnums.UserInterfaceAction.AdjustTinnitusReliefSetVolume) => Strings.HearingAids_TapControl_TurnUpReliefSounds,
                (UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeDown, UserInterfaceConfigurationEnums.UserInterfaceAction.AdjustTinnitusReliefSetVolume) => Strings.HearingAids_TapControl_TurnDownReliefSounds,
                (UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeUp, UserInterfaceConfigurationEnums.UserInterfaceAction.AdjustTinnitusVolume) => Strings.HearingAids_TapControl_AdjustReliefSoundsVolume,
                (UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeDown, UserInterfaceConfigurationEnums.UserInterfaceAction.AdjustTinnitusVolume) => Strings.HearingAids_TapControl_AdjustReliefSoundsVolume,
                _ => DoubleTapActionToTranslationMappings.MapDoubleTapActionToTranslation(ifLowerSound)
            };
        }

        public Object?[] ConvertBack(Object? value, Type[] targetTypes, Object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("One-way converter");
        }
    }
}
