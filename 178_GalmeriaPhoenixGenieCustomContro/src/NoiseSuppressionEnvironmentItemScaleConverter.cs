/*
 * Computes a single scale factor from four bound values and a parameter string of named factors.
 * Convert validates its inputs and has SetParameters parse the parameter into a table that must
 * hold every Parameter key. It then picks one factor from the directionality and transition values
 * and, in most branches, multiplies it by a factor chosen by side. The side comes from the phone
 * program side only when directionality reaches the last branch and that side is not "None";
 * otherwise it comes from the plain side. ConvertBack leaves the binding sources untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class NoiseSuppressionEnvironmentItemScaleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Each member names one factor the parameter string must supply; SideRight, SideLeft and
        /// SideBoth scale by side, and all others are picked by directionality, transition or phone
        /// program.
        /// </summary>
        private enum Parameter
        {
            DirAutoTransVeryLow, DirAutoTransLow, DirAutoTransMedium, DirAutoTransHigh, DirAutoTransVeryHigh,
            DirAutoMediumTransVeryLow, DirAutoMediumTransLow, DirAutoMediumTransMedium, DirAutoMediumTransHigh, DirAutoMediumTransVeryHigh,
            DirFull, DirOff, Phone,

            SideRight, SideLeft, SideBoth, NoDir
        }

        /// <summary>
        /// Built anew on each access; a side text other than "Right", "Left" or "Both", matched
        /// case-sensitively, throws KeyNotFoundException at lookup.
        /// </summary>
        private static IDictionary<string, Parameter> SideToParameterMapping
        {
            get
            {
                return new Dictionary<string, Parameter>()
                {
                    { "Right", Parameter.SideRight },
                    { "Left", Parameter.SideLeft },
                    { "Both", Parameter.SideBoth }
                };
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentException("Input values used to convert must not be null.", nameof(values));
            }

            if (values == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (values.Length == 0)
            {
                return DependencyProperty.UnsetValue;
            }

            // Any unset input, as occurs while a binding is not yet resolved, yields UnsetValue,
            // so the target falls back instead of the casts below failing.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            if (parameter == null)
            {
                throw new ArgumentException("Parameter used to convert must not be null.", nameof(parameter));
            }

            if (parameter == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            string paramValue = parameter as string;
            if (string.IsNullOrWhiteSpace(parameter as string))
            {
                throw new ArgumentException("Parameter used to convert must be a non empty string.", nameof(parameter));
            }

            // Assumes at least four inputs in this fixed order: side, phone program side,
            // directionality, transition. Fewer inputs throw IndexOutOfRangeException, and values
            // of other types fail the casts.
            string side = (string) values[0];
            string phoneProgramSide = (string) values[1];
            NoiseSuppressionDirectionality ns = (NoiseSuppressionDirectionality) values[2];
            NoiseSuppressionTransition nsTransition = (NoiseSuppressionTransition) values[3];

            IDictionary<Parameter, double> parameters = new Dictionary<Parameter, double>();
            // The table is rebuilt from the parameter string on every call.
            SetParameters(paramValue, parameters);

            // Full returns its factor alone, with no side factor applied.
            if (ns == NoiseSuppressionDirectionality.Full)
            {
                return parameters[Parameter.DirFull];
            }

            if (ns == NoiseSuppressionDirectionality.NotAvailable)
            {
                // Example: NoDir:0.6 and SideLeft:0.5 with side "Left" give 0.3.
                return parameters[Parameter.NoDir] * parameters[SideToParameterMapping[side]];
            }

            if (ns == NoiseSuppressionDirectionality.Auto)
            {
                // A transition value outside the five listed returns 1, with no side factor
                // applied.
                switch (nsTransition)
                {
                    case NoiseSuppressionTransition.VeryLow:
                        return parameters[Parameter.DirAutoTransVeryLow] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.Low:
                        return parameters[Parameter.DirAutoTransLow] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.Medium:
                        return parameters[Parameter.DirAutoTransMedium] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.High:
                        return parameters[Parameter.DirAutoTransHigh] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.VeryHigh:
                        return parameters[Parameter.DirAutoTransVeryHigh] * parameters[SideToParameterMapping[side]];
                    default:
                        return 1;
                }
            }

            if (ns == NoiseSuppressionDirectionality.AutoMedium)
            {
                switch (nsTransition)
                {
                    case NoiseSuppressionTransition.VeryLow:
                        return parameters[Parameter.DirAutoMediumTransVeryLow] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.Low:
                        return parameters[Parameter.DirAutoMediumTransLow] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.Medium:
                        return parameters[Parameter.DirAutoMediumTransMedium] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.High:
                        return parameters[Parameter.DirAutoMediumTransHigh] * parameters[SideToParameterMapping[side]];
                    case NoiseSuppressionTransition.VeryHigh:
                        return parameters[Parameter.DirAutoMediumTransVeryHigh] * parameters[SideToParameterMapping[side]];
                    default:
                        return 1;
                }
            }

            // Reached for any directionality other than Full, NotAvailable, Auto and AutoMedium;
            // here the phone program side, when it is not "None", chooses the side factor in place
            // of the plain side.
            if (phoneProgramSide != "None")
            {
                return parameters[Parameter.Phone] * parameters[SideToParameterMapping[phoneProgramSide]];
            }
            else
            {
                return parameters[Parameter.DirOff] * parameters[SideToParameterMapping[side]];
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing tells the binding to leave the source unchanged, so this converter
            // works in one direction only.
            return new object[] { Binding.DoNothing };
        }

        /// <summary>
        /// Accepts text like "DirFull:0.4, SideLeft:0.5, ..." covering all seventeen keys; spaces
        /// around keys and values are tolerated because both enum parsing and Float number parsing
        /// accept them.
        /// </summary>
        private static void SetParameters(string parameterValue, IDictionary<Parameter, double> parameters)
        {
            foreach (string param in parameterValue.Split(','))
            {
                string[] keyValue = param.Split(':');
                if (keyValue.Length != 2)
                {
                    throw new ArgumentException("Invalid format of converter parameter. It must be string " +
                        "containing key-value pairs (key:value), separated by ',' (e.g. 'DirAuto:0.5, DirFull:0.4').", nameof(parameterValue));
                }

                Parameter name;
                // Enum.TryParse is case-sensitive here, so the spelling of a key must match the
                // member exactly.
                if (!Enum.TryParse(keyValue[0], out name))
                {
                    throw new ArgumentException("Invalid format of converter parameter. Key in key-value pair must match any value of " +
                         "'NoiseSuppressionEnvironmentItemScaleConverter.Parameter' enumeration.", nameof(parameterValue));
                }

                double value;
                if (!double.TryParse(keyValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    throw new ArgumentException("Invalid format of converter parameter. Value in key-value pair must be a 'double' type.", nameof(parameterValue));
                }

                // A repeated key overwrites the earlier value instead of failing.
                parameters[name] = value;
            }

            // Runs after parsing: if any Parameter member has no value, the whole parameter is
            // rejected, so adding a member to the enum means adding it to every parameter string.
            Enum.GetValues(typeof(Parameter)).Cast<Parameter>().ForEach(value =>
            {
                if (!parameters.ContainsKey(value))
                {
                    throw new ArgumentException("Invalid format of converter parameter. It must contains key-value pairs for every value of " +
                          "'NoiseSuppressionEnvironmentItemScaleConverter.Parameter' enumeration.", nameof(value));
                }
            });
        }
    }
}
