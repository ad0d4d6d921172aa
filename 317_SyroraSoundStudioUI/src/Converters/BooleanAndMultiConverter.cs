namespace Syrora.SoundStudio.UI.Converters
{
    #region

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    #endregion

    /// <summary>
    ///     A logic to "bind" multiple Boolean functions to a DevExpress actions, eg.:
    ///     <code>
    ///        
    ///    <dxb:BarButtonItem Content="{lp:LocalizationBinding Key=SendProgramButtonLabel}"
    ///                           Command="{Binding SendProgramCommand}"
    ///                   >
    ///                        <dxb:BarButtonItem.IsEnabled>
    ///                            <MultiBinding Converter="{x:Static converters:BooleanAndMultiConverter.Instance}">
    ///                                 <Binding Path="IsFittingOpen" />
    ///                                 <Binding Path="IsCurrentProgramConnectableToAnyDevice" /> 
    ///                            </MultiBinding>   
    ///                        </dxb:BarButtonItem.IsEnabled>
    ///               </dxb:BarButtonItem>
    ///     </code>
    /// </summary>
    public class BooleanAndMultiConverter : IMultiValueConverter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Same rules as the OR converter, but AND starts from true.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
            {
                return null;
            }

            // if any of the passed parameters is not a boolean, return false
            if (values.Any(s => s == null || s.GetType() != typeof(bool)))
            {
                // A null or non-bool input gives false, which keeps a bound element disabled.
                return false;
            }

            // An empty array yields true. Example: true, false gives false.
            return values.OfType<bool>().Aggregate(true, (b, b1) => b & b1);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is bool && targetTypes.All(t => t == typeof(bool)))
            {
                // The same value goes to every source; true writes true to all of them.
                return targetTypes.Select(t => value).ToArray();
            }

            throw new ArgumentException("This converter supports only boolean types");
        }

        #endregion
    }
}
