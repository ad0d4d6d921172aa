/*
 * Chooses a notice text from two bound flags, one for the left hearing aid being disconnected and
 * one for the right. A text is returned only when exactly one side is disconnected.
 */
using System;
using Syrora.OneApp.Lib.UI.Translations;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters
{
    public sealed class DoubleTapHiStatesToNoticeTextConverter : IMultiValueConverter
    {
        public Object? Convert(Object?[]? values, Type targetType, Object? parameter, System.Globalization.CultureInfo culture)
        {
            // A null array, a count other than two, or an entry that is not a boxed bool returns
            // null. GetType() on a null entry gives null, so it fails the check.
            if (values == null || values.Length != 2 || values[0]?.GetType() != typeof(bool) || values[1]?.GetType() != typeof(bool))
                return null;

            var leftHiDisconnected = (bool)values[0]!;
            var rightHiDisconnected = (bool)values[1]!;

            // (true, false) gives the left-side notice and (false, true) gives the right-side
            // notice. Both true or both false give null, so nothing is shown.
            return (leftHiDisconnected, rightHiDisconnected) switch
            {
                (true, false) => Strings.HearingAids_TapControl_LeftHiDisconnected,
                (false, true) => Strings.HearingAids_TapControl_RightHiDisconnected,
                _ => null
            };
        }

        public Object?[] ConvertBack(Object? value, Type[] targetTypes, Object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("One-way converter");
        }
    }
}
