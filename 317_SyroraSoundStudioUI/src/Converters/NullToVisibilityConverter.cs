namespace Syrora.SoundStudio.UI.Converters
{
    #region

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    #endregion

    /// <summary>
    /// Converts value to visibility based on a provided flag
    /// </summary>
    /// <remarks>
    /// This converter is an update of converter provided in the standard package.
    /// We created this new version to provide the possible to 
    /// show a control if the value is null.
    /// </remarks>
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class NullToVisibilityConverter : DependencyObject, IValueConverter
    {
        #region Static Fields

        /// <summary>
        /// Flag indicating whether to convert to visible or invert and set to visible.
        /// </summary>
        public static readonly DependencyProperty InvertedProperty = DependencyProperty.Register(
            "Inverted", 
            typeof(bool), 
            typeof(NullToVisibilityConverter), 
            new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating if the visibility should be set to hidden or collapse when set to not visible.
        /// </summary>
        public static readonly DependencyProperty SetToHiddenWhenNullProperty =
            DependencyProperty.Register(
                "SetToHiddenWhenNull",
                typeof(bool),
                typeof(NullToVisibilityConverter),
                new PropertyMetadata(false));
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating if the visibility should be set to hidden or collapse when set to not visible.
        /// </summary>
        public bool SetToHiddenWhenNull
        {
            get
            {
                return (bool)this.GetValue(SetToHiddenWhenNullProperty);
            }
            set
            {
                this.SetValue(SetToHiddenWhenNullProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to convert to visible or invert and set to visible.
        /// </summary>
        public bool Inverted
        {
            get
            {
                return (bool)this.GetValue(InvertedProperty);
            }

            set
            {
                this.SetValue(InvertedProperty, value);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Converter interface method. You shouldn't need to use this method!
        /// </summary>
        /// <param name="value">The value checked for null</param>
        /// <param name="targetType">The variant type you're expecting (IGNORED)</param>
        /// <param name="parameter">Converter parameter (IGNORED)</param>
        /// <param name="culture">Culture info (IGNORED)</param>
        /// <returns>The resulting <see cref="Visibility" /></returns>
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            // Returns Visible when having a value differs from Inverted. Otherwise the result is
            // Hidden or Collapsed, chosen by SetToHiddenWhenNull, which applies to the inverted
            // case as well.
            var retval = (value != null) == this.Inverted
                             ? this.SetToHiddenWhenNull ? Visibility.Hidden : Visibility.Collapsed
                             : Visibility.Visible;

            // Example: Inverted false with null gives Collapsed, or Hidden if SetToHiddenWhenNull
            // is set; Inverted true with null gives Visible.
            return retval;
        }

        /// <summary>
        /// Converter interface method. This method is not implemented and hence will throw an exception should the converter try to invoke it.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
