/*
 * Supplies WPF value and multi-value converters for bindings. They cover arithmetic over bound
 * numbers, Thickness and gradient brushes built from expressions, nullable-Boolean and
 * null-or-empty mapping, list membership, integer comparison, and placing named views into located
 * content. The math converters share one base class: it turns each bound item into a double, drops
 * null and unset items, and passes the array to a subclass's EvaluateExpression, optionally
 * flooring the result. The Thickness and gradient converters send each expression to a
 * LambdaExpressionBuilderConverter and set its StringFormat just before each call.
 * PlaceableViewsNameToPlaceableContentConverter produces the PlaceableContentCollection type that
 * PlaceableContentConverter reads, and several converters return DependencyProperty.UnsetValue
 * while bound values are still unset.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base class for converters that evaluate an expression over integer, double or numeric string values.
    /// </summary>
    public abstract class MathExpressionConverterBase : IMultiValueConverter
    {
        /// <summary>
        /// Replaces a NaN double input before evaluation, and null leaves NaN in place. The sum and
        /// multiply subclasses preset 0 and 1 so a NaN contributes nothing, while the min and max
        /// subclasses leave it null.
        /// </summary>
        public double? NaNValue { get; set; }

        /// <summary>
        /// When true the evaluated result is rounded down with Math.Floor, so 3.7 gives 3 and -2.5
        /// gives -3; the result stays a double.
        /// </summary>
        public bool GetFloor { get; set; }

        /// <summary>
        /// Receives only the values that survived conversion, which can be an empty array when
        /// every bound item was null or a mix of null and unset.
        /// </summary>
        protected abstract double EvaluateExpression(double[] values);

        /// <summary>
        /// Normalizes each bound item to a double and hands the list to EvaluateExpression. Example
        /// for the sum converter: {1.5, NaN, "2", null} becomes [1.5, 0, 2], giving 3.5, or 3 with
        /// GetFloor.
        /// </summary>
        public virtual object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return DependencyProperty.UnsetValue;
            }

            if (values.Length == 0)
            {
                return DependencyProperty.UnsetValue;
            }

            // Only a set of values that is entirely unset short-circuits; a partly unset set is
            // evaluated with the values that are present.
            if (values.All(value => value == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            var numbers = new List<double>(values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                object item = values[i];
                if (item is double number)
                {
                    // Substitution applies only to double inputs, so a string such as "NaN" parsed
                    // below is not replaced.
                    if (double.IsNaN(number) && NaNValue.HasValue)
                    {
                        number = NaNValue.Value;
                    }

                    numbers.Add(number);
                }
                else if (item is int integer)
                {
                    numbers.Add(integer);
                }
                else if (item is string text)
                {
                    // Text is read with the invariant culture, so "1.5" works whatever the UI
                    // locale; text that is not a number makes double.Parse throw instead of being
                    // skipped.
                    numbers.Add(double.Parse(text, CultureInfo.InvariantCulture));
                }
                else if (item != DependencyProperty.UnsetValue && item != null)
                {
                    // Any other type, such as a boxed float or decimal, is rejected here. Null and
                    // unset items fall through every branch and are dropped, so they shrink the
                    // array rather than counting as zero.
                    throw new System.ArgumentException("Values[" + i + "] must be an int, double, or string representing a double.", "values");
                }
            }

            double result = EvaluateExpression(numbers.ToArray());

            return GetFloor ? System.Math.Floor(result) : result;
        }

        public virtual object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Converter that multiplies integer or double values.
    /// </summary>
    [ValueConversion(typeof(object[]), typeof(double))]
    public class MathMultiplyConverter : MathExpressionConverterBase
    {
        /// <summary>
        /// NaNValue starts at 1, the multiplicative identity, so a NaN input leaves the product
        /// unchanged; markup can still assign another value.
        /// </summary>
        public MathMultiplyConverter()
        {
            NaNValue = 1;
        }

        protected override double EvaluateExpression(double[] values)
        {
            // Seeded with 1.0, so an empty array gives 1 and {2, 3.5} gives 7.
            double result = values.Aggregate(1.0, (current, value) => current*value);

            return result;
        }
    }

    /// <summary>
    /// Converter that sums integer or double values.
    /// </summary>
    [ValueConversion(typeof(object[]), typeof(double))]
    public class MathSumConverter : MathExpressionConverterBase
    {
        /// <summary>
        /// NaNValue starts at 0, the additive identity, so a NaN input adds nothing to the total.
        /// </summary>
        public MathSumConverter()
        {
            NaNValue = 0;
        }

        protected override double EvaluateExpression(double[] values)
        {
            // An empty array sums to 0.
            double result = values.Sum();

            return result;
        }
    }

    /// <summary>
    /// Converter that subtracts the parameter, or all following values, from the first value.
    /// </summary>
    [ValueConversion(typeof (object), typeof (int))]
    public class MathSubConverter : System.Windows.Data.IValueConverter, System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Subtracts only when the value is present, the target type is exactly double, and the
        /// parameter text parses as an integer. Example: value 10 with parameter "3" gives 7.0.
        /// Parameter "2.5" fails int.TryParse, so the value comes back unchanged, as it does in
        /// every other case.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var converted = value;
            if (value != null 
                && value != DependencyProperty.UnsetValue 
                && parameter != null 
                && targetType == typeof(double) 
                && int.TryParse(parameter.ToString(), out int p2))
            {
                converted = System.Convert.ToDouble(value) - p2;
            }
            return converted;
        }

        /// <summary>
        /// Binding.DoNothing leaves the source property untouched.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Initialize the output value
            var result = System.Convert.ToDouble(values[0]);

            for (var i = 1; i < values.Length; i++)
            {
                result = result - System.Convert.ToDouble(values[i]);
            }

            return result;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
    /// <summary>
    /// Takes the minimum through the shared base class. NaNValue is not preset, so NaN inputs reach
    /// EvaluateExpression unless markup sets it.
    /// </summary>
    [ValueConversion(typeof(object[]), typeof(double))]
    public class MathMinConverter : MathExpressionConverterBase
    {
        protected override double EvaluateExpression(double[] values)
        {
            // NaN entries are removed before Min so they take no part in the comparison; {4, NaN,
            // 2} gives 2.
            values = values.Where(x => !double.IsNaN(x)).ToArray();
            if (values.Length == 0)
            {
                // With nothing comparable left, whether the array was empty or all NaN, the result
                // is NaN; flooring keeps it NaN.
                return double.NaN;
            }

            double result = values.Min();

            return result;
        }
    }
    /// <summary>
    /// Takes the maximum through the shared base class, and like the min converter leaves NaNValue
    /// unset.
    /// </summary>
    [ValueConversion(typeof(object[]), typeof(double))]
    public class MathMaxConverter : MathExpressionConverterBase
    {
        protected override double EvaluateExpression(double[] values)
        {
            // No NaN filtering happens here. An empty array, such as when every value was null or
            // unset, gives NaN.
            if (values.Length == 0)
            {
                return double.NaN;
            }

            double result = values.Max();

            return result;
        }
    }

    /// <summary>
    /// Converts a negative number text of one or two digits into an offset.
    /// </summary>
    public class MinusSignToOffset : IValueConverter
    {
        /// <summary>
        /// Offset returned for a minus sign followed by two characters, such as "-12".
        /// </summary>
        public double Offset2Digits { get; set; }

        /// <summary>
        /// Offset returned for a minus sign followed by one character, such as "-5".
        /// </summary>
        public double Offset1Digit { get; set; }

        /// <summary>
        /// Chooses by the total string length including the sign: "-12" (length 3) gives
        /// Offset2Digits and "-5" (length 2) gives Offset1Digit. Longer text such as "-123", text
        /// without a leading minus, and a bare "-" give 0. The characters after the sign are not
        /// checked.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
            {
                double offset = 0;
                if (text.StartsWith("-"))
                {
                    if (text.Length == 3)
                    {
                        offset = Offset2Digits;
                    }

                    if (text.Length == 2)
                    {
                        offset = Offset1Digit;
                    }
                }

                return offset;
            }

            // Non-string input, including null, returns a boxed int 0, whereas string input
            // returns a double.
            return 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Builds a Thickness from one, two or four expressions in ThicknessFormat, each evaluated
    /// against the same bound values.
    /// </summary>
    public class LambdaExpressionBuilderToThicknessConverter : IMultiValueConverter
    {
        /// <summary>
        /// One instance is reused for every side and every call, and its StringFormat is
        /// overwritten before each evaluation. Each Convert call on it must therefore follow
        /// directly after its StringFormat is set.
        /// </summary>
        private readonly LambdaExpressionBuilderConverter lambdaExpressionConverter = new LambdaExpressionBuilderConverter();

        /// <summary>
        /// Elements are separated by commas or semicolons: "a" sets all sides, "a;b" sets
        /// horizontal then vertical, and "a;b;c;d" sets left, top, right, bottom.
        /// </summary>
        public string ThicknessFormat { get; set; }

        public virtual object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The format is validated before the values, so a missing format throws even while
            // bindings are unset.
            if (string.IsNullOrEmpty(ThicknessFormat))
            {
                throw new System.ArgumentException("[LambdaExpressionBuilderToThicknessConverter.cs] ThicknessFormat must not be null, nor String.Empty");
            }

            if (values == null || values.Length < 1)
            {
                throw new System.ArgumentException("[LambdaExpressionBuilderToThicknessConverter.cs] Values should not be null, nor an empty array");
            }

            // A single unset value yields an all-zero Thickness instead of UnsetValue, so the
            // target still receives a usable Thickness while bindings are incomplete.
            if (values.Any(singleValue => singleValue == DependencyProperty.UnsetValue))
            {
                return new Thickness();
            }

            double left;
            double top;
            double right;
            double bottom;

            // The element count picks the branch, and three or more than four elements reach the
            // final exception. Empty pieces count, so "a;b;" splits into three.
            string[] formatSplitted = ThicknessFormat.Split(',', ';');

            // Set single
            if (formatSplitted.Length == 1)
            {
                lambdaExpressionConverter.StringFormat = formatSplitted[0];
                // The result is converted with the invariant culture, so a string result must use
                // '.' as the decimal separator.
                double thickness = System.Convert.ToDouble(lambdaExpressionConverter.Convert(values, typeof(double), parameter, culture), CultureInfo.InvariantCulture);

                left = thickness;
                top = thickness;
                right = thickness;
                bottom = thickness;
            }
            else if (formatSplitted.Length == 2)
            {
                lambdaExpressionConverter.StringFormat = formatSplitted[0];
                // The first element gives left and right and the second gives top and bottom, so
                // the order of these two evaluations follows the split order.
                double thicknessHorizontal = System.Convert.ToDouble(lambdaExpressionConverter.Convert(values, typeof(double), parameter, culture), CultureInfo.InvariantCulture);

                lambdaExpressionConverter.StringFormat = formatSplitted[1];
                double thicknessVertical = System.Convert.ToDouble(lambdaExpressionConverter.Convert(values, typeof(double), parameter, culture), CultureInfo.InvariantCulture);

                left = thicknessHorizontal;
                top = thicknessVertical;
                right = thicknessHorizontal;
                bottom = thicknessVertical;
            }
            else if (formatSplitted.Length == 4)
            {
                lambdaExpressionConverter.StringFormat = formatSplitted[0];
                // The four evaluations run in split order, each reassigning the shared
                // StringFormat, and map to left, top, right and bottom in turn.
                double thicknessLeft = System.Convert.ToDouble(lambdaExpressionConverter.Convert(values, typeof(double), parameter, culture), CultureInfo.InvariantCulture);

                lambdaExpressionConverter.StringFormat = formatSplitted[1];

                double thicknessTop = System.Convert.ToDouble(lambdaExpressionConverter.Convert(values, typeof(double), parameter, culture), CultureInfo.InvariantCulture);

                lambdaExpressionConverter.StringFormat = formatSplitted[2];
                double thicknessRight = System.Convert.ToDouble(lambdaExpressionConverter.Convert(values, typeof(double), parameter, culture), CultureInfo.InvariantCulture);

                lambdaExpressionConverter.StringFormat = formatSplitted[3];
                double thicknessBottom = System.Convert.ToDouble(lambdaExpressionConverter.Convert(values, typeof(double), parameter, culture), CultureInfo.InvariantCulture);

                left = thicknessLeft;
                top = thicknessTop;
                right = thicknessRight;
                bottom = thicknessBottom;
            }
            else
            {
                throw new System.ArgumentException(
                    "[LambdaExpressionBuilderToThicknessConverter.cs] Incorrect number of ThicknessFormat elements.  It should define either one, two or four elements");
            }

            return new Thickness(left, top, right, bottom);
        }

        public virtual object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Derives from DependencyObject so Color can be set through a binding or resource.
    /// OffsetLambda is a plain property and cannot be a binding target.
    /// </summary>
    public class LambdaGradientStop : DependencyObject
    {
        /// <summary>
        /// The default is the default Color struct value.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(LambdaGradientStop), new PropertyMetadata(new System.Windows.Media.Color()));

        public System.Windows.Media.Color Color
        {
            get => (System.Windows.Media.Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public string OffsetLambda { get; set; }
    }

    /// <summary>
    /// Builds a LinearGradientBrush with one stop per LambdaGradientStop, and each stop's offset is
    /// evaluated from the bound values.
    /// </summary>
    public class LinearGradientBrushConverter : IMultiValueConverter
    {
        public List<LambdaGradientStop> LambdaGradientStops { get; set; }

        public System.Windows.Point StartPoint { get; set; }

        public System.Windows.Point EndPoint { get; set; }

        /// <summary>
        /// The defaults run diagonally from the top-left corner (0,0) to the bottom-right corner
        /// (1,1) in the brush's relative coordinates.
        /// </summary>
        public LinearGradientBrushConverter()
        {
            StartPoint = new System.Windows.Point(0, 0);
            EndPoint = new System.Windows.Point(1, 1);
            LambdaGradientStops = new List<LambdaGradientStop>();
        }

        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Any unset input returns UnsetValue, so no brush is built from partial data.
            if (values.Any(c => c == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            // With no stop definitions a solid black brush is returned instead of an empty
            // gradient.
            if (LambdaGradientStops.Count == 0)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }

            var gradientStops = new List<System.Windows.Media.GradientStop>();
            foreach (LambdaGradientStop gradientStopDefinition in LambdaGradientStops)
            {
                // A fresh converter per stop means, unlike the Thickness converter, no
                // StringFormat state carries over between stops.
                var expressionConverter = new LambdaExpressionBuilderConverter
                {
                    StringFormat = gradientStopDefinition.OffsetLambda
                };

                // This is an unboxing cast, so the evaluated result must be a boxed double. A null
                // parameter is passed, so the binding's ConverterParameter never reaches the
                // offset expressions.
                var offset = (double)expressionConverter.Convert(values, typeof(double), null, culture);
                var gradientStop = new System.Windows.Media.GradientStop(gradientStopDefinition.Color, offset);
                gradientStops.Add(gradientStop);
            }

            // Stops keep the order of LambdaGradientStops, and the converter's StartPoint and
            // EndPoint are copied onto each new brush.
            return new System.Windows.Media.LinearGradientBrush(new System.Windows.Media.GradientStopCollection(gradientStops.ToArray()))
            {
                StartPoint = StartPoint,
                EndPoint = EndPoint,
            };
        }

        /// <summary>
        /// Returns two unset entries regardless of how many target types are requested.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { DependencyProperty.UnsetValue, DependencyProperty.UnsetValue };
        }
    }

    /// <summary>
    /// Non-generic form so markup can use the converter without type arguments.
    /// </summary>
    [ValueConversion(typeof(bool?), typeof(object))]
    public class NullableBooleanToObjectConverter : NullableBooleanToObjectConverter<object>
    {
    }

    /// <summary>
    /// Converts a nullable Boolean value into another value, returning NullValue when the Boolean is null.
    /// Used with a multivalue binding, it takes four values: the nullable Boolean, the true value,
    /// the false value and the value to return when the Boolean is null.
    /// </summary>
    [ValueConversion(typeof(bool?), typeof(object))]
    public class NullableBooleanToObjectConverter<T> : BooleanToObjectConverter<T>
    {
        /// <summary>
        /// Returned by the single-value Convert when the input is null.
        /// </summary>
        public T NullValue { get; set; }

        /// <summary>
        /// Null is handled here; every other value goes to BooleanToObjectConverter&lt;T&gt;.
        /// </summary>
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return NullValue;
            }

            return base.Convert(value, targetType, parameter, culture);
        }

        public override object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // This check runs before the null test, so fewer than four values always throws.
            if (values == null || values.Length < 4)
            {
                throw new System.ArgumentException("You must provide 4 values: the Nullable Boolean value in question, the True value, the False value, and the NullValue value", "values");
            }

            // Only a null first value is handled here, returning the fourth value cast to T. All
            // other cases are forwarded unchanged, all four elements included, to the base class.
            if (values[0] == null)
            {
                try
                {
                    return (T)values[3];
                }
                catch (System.InvalidCastException)
                {
                    // Rethrows a failed cast as an ArgumentException that names the expected type.
                    throw new System.ArgumentException("values[3] must specify a NullValue value of type " + typeof(T), "values");
                }
            }

            return base.Convert(values, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// Converter that evaluates whether the items in the source binding lists contain 
    /// the target element. 
    /// </summary>
    #region class ListContainsItemConverter

    public class ListContainsItemConverter : IValueConverter, IMultiValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The bound value is the list and the parameter is the item to find. The parameter is
        /// checked first, so a missing parameter throws even while the value is unset.
        /// IList.Contains uses the list's own equality, so a string list holding "b" with
        /// ConverterParameter "b" gives true.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                throw new System.ArgumentNullException("parameter", "You must specify the target value.");
            }

            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                throw new System.ArgumentNullException("value", "You must supply a list of values to search");
            }

            // Strings and enumerables that do not implement IList are rejected here.
            if (!(value is System.Collections.IList list))
            {
                throw new System.ArgumentException("The value being converted must be the list of values to search", "value");
            }

            return list.Contains(parameter);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion IValueConverter Members

        #region IMultiValueConverter Members

        /// <summary>
        /// Works in one of two modes, chosen by whether a parameter is supplied; any unset value
        /// first short-circuits to UnsetValue.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new System.ArgumentNullException("values");
            }

            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            // Determine the object being searched for, and the list to search.

            object searchedItem;
            System.Collections.IList list;

            // If no parameter is supplied, one of the two values is the object being
            // searched for, and the other is the list to search.

            if (parameter == null)
            {
                if (values.Length != 2)
                {
                    throw new System.ArgumentException("You must provide two values to the multi-converter: an item to check for, and a list of items to search.", "values");
                }

                // A string is not an IList, so a text item next to a list resolves cleanly, and
                // {item, list} and {list, item} both work. Two lists or two non-lists throw.
                var possibleList1 = values[0] as System.Collections.IList;
                var possibleList2 = values[1] as System.Collections.IList;

                // Exactly one of these values must be a list.
                if (possibleList1 == null && possibleList2 != null)
                {
                    searchedItem = values[0];
                    list = possibleList2;
                }
                else if (possibleList1 != null && possibleList2 == null)
                {
                    searchedItem = values[1];
                    list = possibleList1;
                }
                else
                {
                    throw new System.ArgumentException("One of the values must be the target, the other must be a list");
                }
            }

            // If a parameter is supplied, it's the object being searched for, and all the
            // values make up the list to search.
            else
            {
                // The values array itself is searched; arrays implement IList, so {"a", "b", "c"}
                // with parameter "b" gives true. Elements are compared with Equals, so a boxed 3
                // matches 3 but a string parameter "3" does not.
                searchedItem = parameter;
                list = values;
            }

            return list.Contains(searchedItem);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion IMultiValueConverter Members
    }

    #endregion class ListContainsItemConverter

    #region class NullOrEmptyToVisibilityConverter

    /// <summary>
    /// Non-generic form whose three results are plain objects.
    /// </summary>
    public class NullOrEmptyToObjectConverter : NullOrEmptyToObjectConverter<object>
    {
    }

    /// <summary>
    /// Maps the bound value to one of three configured results: NullValue for null, EmptyValue for
    /// empty text or collections, NotNullValue for anything else.
    /// </summary>
    public class NullOrEmptyToObjectConverter<T> : IValueConverter
    {
        public T NullValue { get; set; }

        public T EmptyValue { get; set; }

        public T NotNullValue { get; set; }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The target type must accept T, and this is checked before the value. A Visibility
            // converter bound to a string property therefore throws FormatException even for a
            // null input.
            if (!targetType.IsAssignableFrom(typeof(T)))
            {
                throw new System.FormatException();
            }

            if (value == null)
            {
                return NullValue;
            }

            if (value is string text)
            {
                // Whitespace-only text counts as empty, so "  " gives EmptyValue.
                return string.IsNullOrWhiteSpace(text) ? EmptyValue : NotNullValue;
            }

            // Arrays and non-generic collections are counted here.
            if (value is System.Collections.ICollection list)
            {
                return list.Count == 0 ? EmptyValue : NotNullValue;
            }

            // Covariance lets this match read-only collections of any reference type, such as
            // IReadOnlyCollection<string>. A collection that implements only a value-type form,
            // like IReadOnlyCollection<int>, skips this test and counts as not empty.
            if (value is IReadOnlyCollection<object> readOnlyList)
            {
                return readOnlyList.Count == 0 ? EmptyValue : NotNullValue;
            }

            // Any other non-null value counts as not empty, including enumerables that expose no
            // count.
            return NotNullValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Converts a null or empty object to a Visibility value.
    /// Uses Visibility.Collapsed for null or empty values; Visibility.Visible otherwise.
    /// </summary>
    public class NullOrEmptyToVisibilityConverter : NullOrEmptyToObjectConverter<System.Windows.Visibility>
    {
        /// <summary>
        /// Null and empty both collapse the element, and anything else makes it visible.
        /// </summary>
        public NullOrEmptyToVisibilityConverter()
        {
            NullValue = System.Windows.Visibility.Collapsed;
            EmptyValue = System.Windows.Visibility.Collapsed;
            NotNullValue = System.Windows.Visibility.Visible;
        }
    }

    /// <summary>
    /// Converts a null or empty object to a Boolean value.
    /// Uses false for null or empty values; true otherwise.
    /// </summary>
    public class NullOrEmptyToBooleanConverter : NullOrEmptyToObjectConverter<bool>
    {
        /// <summary>
        /// Null and empty both give false, and anything else gives true.
        /// </summary>
        public NullOrEmptyToBooleanConverter()
        {
            NullValue = false;
            EmptyValue = false;
            NotNullValue = true;
        }
    }

    /// <summary>
    /// Converts a null or empty object to a HorizontalAlignment value.
    /// </summary>
    public class NullOrEmptyToHorizontalAlignmentConverter : NullOrEmptyToObjectConverter<System.Windows.HorizontalAlignment>
    {
    }

    #endregion class NullOrEmptyToVisibilityConverter

    /// <summary>
    /// If the value passed to the class is null, this outputs a settable default value.
    /// If the value is not null, just return the value, as is.
    /// 
    /// Why is this necessary?  Because some elements cannot handle a null value passed
    /// to them.  Think of a 'ResourceKey'.  This object cannot resolve a value that is null,
    /// so it throws an exception.
    /// </summary>
    #region class NullToDefaultValueConverter

    public class NullToDefaultValueConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Used only when no converter parameter is given, because the parameter takes precedence.
        /// </summary>
        public object DefaultValue { get; set; }

        #endregion Properties

        #region IValueConverter Members

        /// <summary>
        /// The fallback is taken in order: parameter, then DefaultValue, then the type default, and
        /// a non-null value is always returned as is. Example: a null value with parameter "Icon"
        /// gives "Icon", and a value "X" gives "X".
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Get return value
            object result = parameter ?? DefaultValue ?? GetDefaultOfType(value);

            // Check for proxy
            var proxy = result as BindingProxy;
            // When the fallback is a BindingProxy, a null value returns the proxy's Data instead
            // of the proxy object itself.
            if (proxy != null)
            {
                return (value ?? proxy.Data);
            }

            // Return value is not null or default for type
            return (value ?? result);
        }

        /// <summary>
        /// Binding.DoNothing leaves the source property untouched.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion IValueConverter Members

        #region Private Methods

        /// <summary>
        /// For a value type this returns a fresh boxed default, such as 0 for an int; reference
        /// types and null give null.
        /// </summary>
        private static object GetDefaultOfType(object value)
        {
            System.Type type = value?.GetType();
            return (type != null && type.IsValueType) ? System.Activator.CreateInstance(type) : null;
        }

        #endregion Private Methods
    }

    #endregion class NullToDefaultValueConverter

    #region class NumberIsLargerThanConverter

    /// <summary>
    /// Tests whether a bound int or double is strictly greater than the number given as a string
    /// ConverterParameter, truncating both sides to int.
    /// </summary>
    public class NumberIsLargerThanConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                throw new System.ArgumentNullException("parameter", "You must specify the target value.");
            }

            // Only string parameters are accepted, so a parameter typed as a number in markup is
            // rejected.
            if (parameter.GetType() != typeof(string))
            {
                throw new System.ArgumentException("The parameter must be of type string", "parameter");
            }

            int comparisonValue;
            // Integer text is tried first. Otherwise the double, read with the invariant culture,
            // is truncated toward zero: "2.9" compares as 2.
            if (!int.TryParse((string)parameter, out comparisonValue))
            {
                double comparisonValueDouble;
                if (!double.TryParse((string)parameter, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out comparisonValueDouble))
                {
                    throw new System.ArgumentException("The value being converted must be the list of values to search", "value");
                }
                
                // The cast truncates toward zero, so "-2.9" compares as -2.
                comparisonValue = (int)comparisonValueDouble;
            }

            // The parameter is validated before this check, so a bad parameter throws even while
            // the value is unset.
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                throw new System.ArgumentNullException("value", "You must supply a list of values to search");
            }

            int number;
            // Only boxed int and double are accepted; long, float, decimal or numeric strings
            // throw below.
            if (value is int)
            {
                number = (int)value;
            }
            else
            {
                if (!(value is double valueDouble))
                {
                    throw new System.ArgumentException("The value being converted must be the list of values to search", "value");
                }
                
                // The value is truncated too: 5.7 against parameter "5" becomes 5 > 5, which is
                // false, while 6.0 gives true.
                number = (int)valueDouble;
            }

            return number > comparisonValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    #endregion class NumberIsLargerThanConverter

    /// <summary>
    /// Converts a <see cref="T:System.Collections.Generic.ICollection`1" />'s Item based on the Place property.
    /// </summary>
    #region class PlaceableContentConverter
    [ValueConversion(typeof(ICollection<PlaceableContent>), typeof(PlaceableContent))]
    public class PlaceableContentConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Returns the Content of the first item whose Place matches the location named by the
        /// parameter.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Check have a value
            if ((value == null) || value == DependencyProperty.UnsetValue)
            {
                // Not available
                return DependencyProperty.UnsetValue;
            }

            // Check have items
            var collection = (PlaceableContentCollection)value;
            // The value is cast directly to PlaceableContentCollection, so that is the type
            // expected. An empty collection returns null, which renders nothing, rather than
            // UnsetValue.
            if (collection.Count == 0)
            {
                // Nothing to show
                return null;
            }

            // Get desired placement
            PlaceableContentLocation desiredPlace = GetLocation(parameter);

            // Search for place
            var first = collection.FirstOrDefault(pc => pc.Place == desiredPlace);

            // If found, use the value
            if (first != null)
            {
                // Only the first match is used, and later items with the same Place are ignored.
                // Without a parameter the search looks for Unknown, so items with an unknown place
                // can still be shown.
                return first.Content;
            }

            // If not found, do not render content
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion IValueConverter Members

        #region Methods

        /// <summary>
        /// A location enum passes through directly, and a string is parsed case-insensitively.
        /// Anything else, including null or an unparsable name, gives Unknown.
        /// </summary>
        private static PlaceableContentLocation GetLocation(object parameter)
        {
            PlaceableContentLocation desiredPlace;
            if (parameter is PlaceableContentLocation)
            {
                 desiredPlace = (PlaceableContentLocation)parameter;
            }
            else if (parameter is string)
            {
                return System.Enum.TryParse((string)parameter, true, out desiredPlace)
                    ? desiredPlace
                    : PlaceableContentLocation.Unknown;
            }
            else
            {
                desiredPlace = PlaceableContentLocation.Unknown;
            }

            return desiredPlace;
        }

        #endregion Methods
    }

    #endregion class PlaceableContentConverter

    /// <summary>
    /// Converts a <see cref="T:System.Collections.Generic.IEnumerable{System.String}" /> of views into a <see cref="T:PlaceableContentCollection" />.
    /// </summary>
    #region class PlaceableViewsNameToPlaceableContentConverter

    [ValueConversion(typeof(IEnumerable<string>), typeof(PlaceableContentCollection))]
    public class PlaceableViewsNameToPlaceableContentConverter : IValueConverter
    {
        /// <summary>
        /// Prefix given to the KeyToResourceConverter that resolves each view's place.
        /// </summary>
        public string PlacePrefix { get; set; }

        /// <summary>
        /// Prefix given to the KeyToResourceConverter that resolves each view's host style.
        /// </summary>
        public string ContentHostStylePrefix { get; set; }

        #region IValueConverter Members

        /// <summary>
        /// Creates one PlaceableContent per view name, in enumeration order. Each call builds new
        /// ContentControl instances, so results are not shared between conversions.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var viewNames = value as IEnumerable<string>;

            // Check we have a enumeration of strings
            if (viewNames == null)
            {
                // No value
                return DependencyProperty.UnsetValue;
            }

            // Collection of placed content
            var collection = new PlaceableContentCollection();
            // Both converters are created per call with the current prefixes, so a prefix change
            // takes effect on the next conversion.
            var placeConverter = new KeyToResourceConverter { Prefix = PlacePrefix };
            var styleConverter = new KeyToResourceConverter { Prefix = ContentHostStylePrefix };

            // Loop through the views
            foreach (var viewName in viewNames)
            {
                var view = new PlaceableContent();

                // Try to place at defined location
                var placeObject = placeConverter.Convert(viewName, typeof(PlaceableContentLocation), null, culture);
                // A result that is not a location only logs a warning, and processing of the view
                // continues.
                if (!(placeObject is PlaceableContentLocation))
                {
                    // Conversion failed
                    this.Logger().Warn("");
                }

                // An unset resource lookup maps to Unknown.
                if (placeObject != DependencyProperty.UnsetValue)
                {
                    // Create place for content
                    view.Place = (PlaceableContentLocation)placeObject;
                }
                else
                {
                    view.Place = PlaceableContentLocation.Unknown;
                }

                // Get style from view name
                var cc = new System.Windows.Controls.ContentControl();
                var contentHost = styleConverter.Convert(viewName, typeof(Style), null, culture) as Style;
                // A missing style is only logged, and the control's Style is then set to null.
                if (contentHost == null)
                {
                    this.Logger().Warn("missing style");
                }
                cc.Style = contentHost;
                
                // The ControlFactory carries the view name and becomes the content inside the
                // styled control.
                var cf = new ControlFactory { ViewName = viewName };
                cc.Content = cf;
                view.Content = cc;

                // Add to collection
                collection.Add(view);
            }

            return collection;
        }

        /// <summary>
        /// Binding.DoNothing leaves the source property untouched.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion IValueConverter Members
    }

    #endregion class PlaceableViewsNameToPlaceableContentConverter

    #region class ResourceStringFormatConverterLocaleSpecific

    /// <seealso cref="IMultiValueConverter" />
    /// <summary>
    /// Converter that consumes a locale independent resource key and provides a formatted string according to the controls culture.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class ResourceStringFormatConverterLocaleSpecific : IMultiValueConverter
    {
        #region Methods

        /// <summary>
        /// values[0] is the resource key and the remaining values are format arguments. Example:
        /// with no parameter, {"Key", 3, "x"} gives "3 x" and the key is ignored.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 1)
            {
                throw new System.ArgumentException("values should at least one element");
            }

            // A key that is not a string becomes null.
            var messageKey = values[0] as string;
            var originalValues = values.Skip(1).ToArray();

            var parameterStr = parameter as string;

            if (string.IsNullOrWhiteSpace(parameterStr))
            {
                return string.Join(" ", originalValues);
            }

            // The non-empty parameter together with the key yields the format string.
            string messageFormat = parameterStr.GetString(messageKey);

            // Formats with CultureInfo.CurrentCulture, not the culture argument passed by the
            // binding. A format with more placeholders than arguments makes string.Format throw
            // FormatException.
            return string.Format(CultureInfo.CurrentCulture, messageFormat, originalValues);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns null, so no source values are produced.
            return null;
        }

        #endregion Methods
    }

    #endregion class ResourceStringFormatConverterLocaleSpecific
}
