/*
 * Turns a frequency into a band resource in a WPF multi-binding: a fresh mapper from
 * FrequencyMapperFactory is chosen per call from the band count and context, the frequency is
 * matched to a band name, and that name is passed to a KeyToResourceConverter sharing this
 * converter's Prefix.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Converts a frequency to a bandindex based on the HiMapResource definition.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class FrequencyToBandConverter : IMultiValueConverter
    {
        private readonly KeyToResourceConverter baseConverter = new KeyToResourceConverter();

        private string prefix;
        public string Prefix 
        { 
            get { return prefix; }
            set 
            {
                prefix = value;
                // Kept in step so the resource lookup uses the same prefix set on this converter.
                baseConverter.Prefix = value;
            } 
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var frequency = values[0];

            // A null count becomes 0, which no factory key matches, so the default mapper is used.
            if (!TryConvertToInt32(values[1], out int nrOfBands))
            {
                return frequency;
            }

            // A context that is not a string becomes null, which also sends the factory to its
            // default mapper.
            var fittingBandsContext = values[2] as string;
            var mapper = FrequencyMapperFactory.CreateMapper(nrOfBands, fittingBandsContext);

            if (double.TryParse(frequency.ToString(), out var frequencyValue))
            {
                var bandName = mapper.GetBandName(frequencyValue);
                return baseConverter.Convert(bandName, targetType, parameter, culture);
            }

            return frequency;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing, Binding.DoNothing };
        }
        
        private bool TryConvertToInt32(object value, out int result)
        {
            try
            {
                result = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (InvalidCastException)
            {
                result = 0;
                return false;
            }
        }
    }
}
