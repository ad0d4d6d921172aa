namespace Syrora.SoundStudio.UI.Converters
{
    #region

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    #endregion

    /// <summary>
    ///     Does OR operation on a list of boolean passed arguments.
    ///     A simple logic to "bind" disabled state of a DevExpress element to a list of expressions, eg:
    ///     <code>
    ///        
    ///    <dxb:BarButtonItem Content="{lp:LocalizationBinding Key=DeleteProgramButtonLabel}"
    ///                           Command="{Binding DeleteProgramCommand}"
    ///                   >
    ///                        <dxb:BarButtonItem.IsEnabled>
    ///                            <MultiBinding Converter="{x:Static converters:BooleanOrMultiConverter.Instance}">
    ///                                 <Binding Path="IsCurrentProgramConnectableToAnyDevice" /> 
    ///                                 <Binding Path="IsCurrentProgramConnectableToAnyDevice" /> 
    ///                                 <Binding Path="IsCurrentProgramConnectableToAnyDevice" /> 
    ///                            </MultiBinding>   
    ///                        </dxb:BarButtonItem.IsEnabled>
    ///               </dxb:BarButtonItem>
    ///     </code>
    /// </summary>
    public class BooleanOrMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shared instance for use with x:Static; the converter keeps no state.
        /// </summary>
        public static readonly BooleanOrMultiConverter Instance = new BooleanOrMultiConverter();

        #region Public Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a bool target is served; any other target type gets null.
            if (targetType != typeof(bool))
            {
                return null;
            }

            // if any of the passed parameters is not a boolean, return false
            if (values.Any(s => s == null || s.GetType() != typeof(bool)))
            {
                // One null or non-bool value, for example while a binding is still unresolved,
                // makes the result false rather than OR-ing the rest.
                return false;
            }

            // An empty array yields false. Example: false, true, false gives true.
            return values.OfType<bool>().Aggregate(false, (acc, v) => acc | v);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is bool && targetTypes.All(t => t == typeof(bool)))
            {
                // Every source gets the same value back, which is exact only when all sources
                // should match.
                return targetTypes.Select(t => value).ToArray();
            }

            throw new ArgumentException("This converter supports only boolean types");
        }

        #endregion
    }
}
