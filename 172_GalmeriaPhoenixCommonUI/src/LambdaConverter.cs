/*
 * Evaluates binding conversions written as Dynamic LINQ lambda text whose inputs are named
 * parameter and value. Each call builds an ExpressionKey from the expression and the target,
 * parameter and value types. Compiled delegates live in a static cache shared by all
 * LambdaConverter instances, so each expression is parsed once per type combination.
 * LambdaExpressionBuilderConverter assembles the expression text from multi-binding values and
 * runs it through one shared LambdaConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Linq.Expressions;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    public class ExpressionKey
    {
        public string Expression { get; private set; }
        public object Parameter { get; private set; }
        public object Value { get; private set; }

        public Type TargetType { get; private set; }
        public Type ParameterType { get; private set; }
        public Type ValueType { get; private set; }

        private static Type GetObjectType(object o)
        {
            return (o == null) ? typeof(object) : o.GetType();
        }

        public ExpressionKey(string expression, Type targetType, object parameter, object value)
        {
            // An unset Lambda or BackLambda therefore throws here on the first conversion in that
            // direction.
            if (string.IsNullOrEmpty(expression))
                throw new ArgumentException(FormattableString.Invariant($"'{nameof(expression)}' must be a non-empty string"), "expression");

            this.Parameter = parameter;
            this.Value = value;
            this.Expression = expression;
            this.TargetType = targetType;

            this.ParameterType = GetObjectType(parameter);
            this.ValueType = GetObjectType(value);
        }

        private IEnumerable<object> GetList()
        {
            yield return Expression;
            yield return TargetType;
            yield return ParameterType;
            yield return ValueType;
        }

        public override string ToString()
        {
            // For expression value * 2, a double target, a null parameter and the value 3, the
            // text is value * 2;System.Double;System.Object;System.Int32;.
            return GetList().Aggregate(new System.Text.StringBuilder(), (sb, item) => sb.Append(item).Append(';')).ToString();
        }

        public override bool Equals(object obj)
        {
            // Equality compares only the expression and the three types, not the parameter or
            // value themselves, so different values of the same types share one cached delegate.
            return (obj is ExpressionKey) && GetList().SequenceEqual((obj as ExpressionKey).GetList());
        }

        public override int GetHashCode()
        {
            return GetList().Aggregate(0, (hash, o) => hash ^ o.GetHashCode());
        }
    }

    [ContentProperty("Lambda")]
    public class LambdaConverter : IValueConverter
    {
        public string Lambda { get; set; }
        public string BackLambda { get; set; }
        private static readonly Dictionary<ExpressionKey, Delegate> compiledCache = new Dictionary<ExpressionKey, Delegate>();

        private static object ConvertValue(ExpressionKey key)
        {
            Delegate valueFunc;
            
            if (!compiledCache.TryGetValue(key, out valueFunc))
            {
                // The declared order, parameter then value, must match the DynamicInvoke arguments
                // below, and the lambda's result is typed as the binding's target type.
                valueFunc = System.Linq.Dynamic.DynamicExpression.ParseLambda(
                    new[] { Expression.Parameter(key.ParameterType, "parameter"), Expression.Parameter(key.ValueType, "value") },
                    key.TargetType, key.Expression, key.Parameter, key.Value).Compile();

                compiledCache.Add(key, valueFunc);
            }

            return valueFunc.DynamicInvoke(key.Parameter, key.Value);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertValue(new ExpressionKey(Lambda, targetType, parameter, value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertValue(new ExpressionKey(BackLambda, targetType, parameter, value));
        }
    }

    public class LambdaExpressionBuilderConverter : IMultiValueConverter
    {
        private static readonly LambdaConverter LambdaConverter = new LambdaConverter();

        public string StringFormat { get; set; }

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            if (values.Length == 0)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
            if (values.Any(v => v == System.Windows.DependencyProperty.UnsetValue))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            string Lambda;
            if (string.IsNullOrEmpty(StringFormat))
            {
                // With no StringFormat the values are concatenated, and a null adds nothing:
                // values 2, + and 3 give 2+3.
                Lambda = values.Aggregate("", (current, value) => current + value?.ToString());
            }
            else
            {
                // The values array fills the format items, so StringFormat {0} + {1} with values 2
                // and 3 yields 2 + 3, formatted with the invariant culture.
                Lambda = string.Format(CultureInfo.InvariantCulture, StringFormat, values);
            }

            LambdaConverter.Lambda = Lambda;
            // The bound values are already inside the expression text; an empty string is passed
            // as value, and the converter parameter stays available as parameter.
            return LambdaConverter.Convert("", targetType, parameter, culture);
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
