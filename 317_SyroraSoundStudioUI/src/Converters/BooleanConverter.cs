namespace Syrora.SoundStudio.UI.Converters
{
    #region

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    #endregion

    /// <summary>
    ///     Converts a Boolean value to an output value, and vice versa, as specified by its
    ///     <see cref="WhenTrue" />, <see cref="WhenFalse" /> and <see cref="Else" /> properties.
    /// </summary>
    public sealed class BooleanConverter : DependencyObject, IValueConverter
    {
        #region Static Fields

        /// <summary>
        ///     Used to indicate conversion steps should be skipped, like how
        ///     <see cref="Binding.DoNothing" /> allows bindings to do nothing.
        /// </summary>
        public static readonly object DoNothing = Binding.DoNothing;

        /// <summary>
        ///     Used to indicate that a conversion on an unexpected value should throw an exception.
        /// </summary>
        public static readonly object ThrowException = new object();

        /// <summary>
        ///     Inverts true and false passed to the converter.
        /// </summary>
        public static readonly BooleanConverter Inverted;

        /// <summary>
        ///     Backing store for the <see cref="Else" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ElseProperty;

        /// <summary>
        ///     Converts true to Visible and false to Collapsed.
        /// </summary>
        public static readonly BooleanConverter ToVisibility;

        /// <summary>
        ///     Converts true to Collapsed and false to Visible.
        /// </summary>
        public static readonly BooleanConverter ToVisibilityInverted;

        /// <summary>
        ///     Converts true to Visible and false to Hidden.
        /// </summary>
        public static readonly BooleanConverter ToVisibilityUsingHidden;

        /// <summary>
        ///     Converts true to Hidden and false to Visible.
        /// </summary>
        public static readonly BooleanConverter ToVisibilityUsingHiddenInverted;

        /// <summary>
        ///     Backing store for the <see cref="WhenFalse" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty WhenFalseProperty;

        /// <summary>
        ///     Backing store for the <see cref="WhenTrue" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty WhenTrueProperty;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The dependency properties are registered before the preset instances, because the
        /// presets set them.
        /// </summary>
        static BooleanConverter()
        {
            WhenTrueProperty = DependencyProperty.Register(
                "WhenTrue", typeof(object), typeof(BooleanConverter), new PropertyMetadata(true));

            WhenFalseProperty = DependencyProperty.Register(
                "WhenFalse", typeof(object), typeof(BooleanConverter), new PropertyMetadata(false));

            ElseProperty = DependencyProperty.Register(
                "Else", typeof(object), typeof(BooleanConverter), new PropertyMetadata(DoNothing));

            // The presets throw on non-bool input instead of passing it through.
            Inverted = new BooleanConverter { WhenTrue = false, WhenFalse = true, Else = ThrowException };

            ToVisibility = new BooleanConverter
                {
                    WhenTrue = Visibility.Visible,
                    WhenFalse = Visibility.Collapsed,
                    Else = ThrowException
                };

            ToVisibilityUsingHidden = new BooleanConverter
                {
                    WhenTrue = Visibility.Visible,
                    WhenFalse = Visibility.Hidden,
                    Else = ThrowException
                };

            ToVisibilityInverted = new BooleanConverter
                {
                    WhenTrue = Visibility.Collapsed,
                    WhenFalse = Visibility.Visible,
                    Else = ThrowException
                };

            ToVisibilityUsingHiddenInverted = new BooleanConverter
                {
                    WhenTrue = Visibility.Hidden,
                    WhenFalse = Visibility.Visible,
                    Else = ThrowException
                };
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     The value to return if the Boolean value being converted is false.
        /// </summary>
        public object WhenFalse
        {
            get
            {
                return this.GetValue(WhenFalseProperty);
            }

            set
            {
                this.SetValue(WhenFalseProperty, value);
            }
        }

        /// <summary>
        ///     The value to return if the Boolean value being converted is true.
        /// </summary>
        public object WhenTrue
        {
            get
            {
                return this.GetValue(WhenTrueProperty);
            }

            set
            {
                this.SetValue(WhenTrueProperty, value);
            }
        }

        /// <summary>
        ///     The value to return if the value being converted isn't a Boolean value.  Defaults to DoNothing,
        ///     which passes the value back out. Can also be ThrowException to cause an exception.
        /// </summary>
        public object Else
        {
            get
            {
                return this.GetValue(ElseProperty);
            }

            set
            {
                this.SetValue(ElseProperty, value);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Converts the Boolean passed to this converter as an object to one of the objects specified
        ///     in <see cref="WhenTrue" /> and <see cref="WhenFalse" />.
        /// </summary>
        /// <returns>
        ///     The appropriate object given the Boolean value passed in.  If the value passed in is
        ///     not a Boolean (eg, null), the result depends on <see cref="Else" />.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed bool picks WhenTrue or WhenFalse; nullable bools holding null fall through
            // to Else.
            if (value is bool)
            {
                // We return one of two objects based on the bool value being passed in.
                return (bool)value ? this.WhenTrue : this.WhenFalse;
            }

            // If none of the above matches, return the value untouched
            if (this.Else == DoNothing)
            {
                // Returning Binding.DoNothing from a converter leaves the target unchanged; here
                // the input value is returned instead.
                return value;
            }

            // Else is compared by reference against the two sentinels, so only these exact
            // instances trigger the special handling.
            if (this.Else == ThrowException)
            {
                throw new Exception("Unsupported value was passed and ThrowException sentinel value was used.");
            }

            // Any other Else object is a fixed fallback output.
            return this.Else;
        }

        /// <summary>
        ///     Converts the value passed in to a Boolean. If it matches the object representing
        ///     true, return true.  If it matches the object representing false, return false.  Otherwise,
        ///     return the value unchanged when <see cref="Else" /> is DoNothing, or throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True?  Return true...
            if (object.Equals(value, this.WhenTrue))
            {
                // WhenTrue is tested first, so if WhenTrue and WhenFalse are equal the result is
                // always true.
                return true;
            }

            // False?  Return false...
            if (object.Equals(value, this.WhenFalse))
            {
                return false;
            }

            // Otherwise, cannot convert back...
            if (this.Else == DoNothing)
            {
                return value;
            }

            // Any Else other than DoNothing, including a fixed fallback value, throws here.
            throw new Exception("Cannot convert back value when this value is not equal to WhenTrue nor WhenFalse.");
        }

        #endregion
    }
}
