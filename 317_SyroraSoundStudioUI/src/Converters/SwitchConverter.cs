/*
 * Acts as a switch written in XAML: up to four When/Then pairs are tested in order, and the Then
 * of the first When equal to the bound value is returned, otherwise Else. When SourceType is set,
 * the bound value and each When are converted to it before comparing, so a When given as the
 * string "1" matches an Int32 value 1. TargetType converts the chosen result in the same way.
 * Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Syrora.SoundStudio.UI.Converters
{
    public sealed class SwitchConverter : IValueConverter
    {
        /// <summary>
        /// Each Defined flag records that its When setter ran, so a When set explicitly to null
        /// still counts as a case and matches a null value.
        /// </summary>
        private bool when1Defined;
        private object when1;

        private bool when2Defined;
        private object when2;

        private bool when3Defined;
        private object when3;

        private bool when4Defined;
        private object when4;

        public Type SourceType { get; set; }

        public Type TargetType { get; set; }

        public object When1
        {
            get { return when1; }
            set
            {
                when1 = value;
                when1Defined = true;
            }
        }

        public object Then1 { get; set; }

        public object When2
        {
            get { return when2; }
            set
            {
                when2 = value;
                when2Defined = true;
            }
        }

        public object Then2 { get; set; }

        public object When3
        {
            get { return when3; }
            set
            {
                when3 = value;
                when3Defined = true;
            }
        }

        public object Then3 { get; set; }

        public object When4
        {
            get { return when4; }
            set
            {
                when4 = value;
                when4Defined = true;
            }
        }

        public object Then4 { get; set; }

        public object Else { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no When set there is nothing to compare, so every call throws instead of
            // returning Else.
            if (!when1Defined && !when2Defined && !when3Defined && !when4Defined)
            {
                throw new Exception("Expected at least one When* defined.");
            }

            // Each When is converted again on every call; a value SourceType cannot take makes
            // ChangeType throw here.
            object convertedValue = ConvertIfNecessary(SourceType, value);

            if (when1Defined)
            {
                object convertedWhen1 = ConvertIfNecessary(SourceType, when1);
                if (AreEqual(convertedWhen1, convertedValue))
                {
                    return ConvertIfNecessary(TargetType, Then1);
                }
            }

            if (when2Defined)
            {
                object convertedWhen2 = ConvertIfNecessary(SourceType, when2);
                if (AreEqual(convertedWhen2, convertedValue))
                {
                    return ConvertIfNecessary(TargetType, Then2);
                }
            }

            if (when3Defined)
            {
                object convertedWhen3 = ConvertIfNecessary(SourceType, when3);
                if (AreEqual(convertedWhen3, convertedValue))
                {
                    return ConvertIfNecessary(TargetType, Then3);
                }
            }

            if (when4Defined)
            {
                object convertedWhen4 = ConvertIfNecessary(SourceType, when4);
                if (AreEqual(convertedWhen4, convertedValue))
                {
                    return ConvertIfNecessary(TargetType, Then4);
                }
            }

            // No When matched; an unset Else gives null.
            return ConvertIfNecessary(TargetType, Else);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the value unchanged when no type is requested, when it is null, or when it
        /// already has that type. Thickness uses WPF's own converter, so "4,2" becomes a margin;
        /// other types go through Convert.ChangeType with the invariant culture, so "1.5" parses
        /// alike in every locale.
        /// </summary>
        private object ConvertIfNecessary(Type expectedType, object value)
        {
            if (expectedType == null)
            {
                return value;
            }
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (expectedType == type)
            {
                return value;
            }
            if (expectedType == typeof(Thickness))
            {
                return new ThicknessConverter().ConvertFrom(null, CultureInfo.InvariantCulture, value);
            }
            return System.Convert.ChangeType(value, expectedType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null equals only null; otherwise Equals decides, so boxed numbers must share a type: int
        /// 1 and long 1 are unequal unless SourceType brings both sides to one type.
        /// </summary>
        private bool AreEqual(object value1, object value2)
        {
            if (value1 == null)
            {
                return value2 == null;
            }
            if (value2 == null)
            {
                return false;
            }
            return value1.Equals(value2);
        }
    }
}
