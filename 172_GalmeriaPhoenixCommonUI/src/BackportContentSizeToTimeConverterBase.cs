/*
 * Converts a bound size into an animation time by multiplying it with a per-unit duration passed
 * as the converter parameter. GetTime needs both to be boxed doubles and throws otherwise, so a
 * boxed int or a string parameter fails.
 */
using System;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public abstract class BackportContentSizeToTimeConverterBase
    {
        protected TimeSpan GetTime(
            object       value,
            object       parameter)
        {
            double sizeToConvert;
            if (value is double)
            {
                sizeToConvert = (double)value;
            }
            else
            {
                throw new ArgumentException(
                    "Size to convert must be type of double and not null.",
                    "value");
            }

            double completeAnimationDuration;
            if (parameter is double)
            {
                completeAnimationDuration = (double)parameter;
            }
            else
            {
                throw new ArgumentException(
                    "Convert parameter must be type of double and not null.",
                    "value");
            }

            // Example: a size of 0.5 with a parameter of 2 gives 1 second.
            return TimeSpan.FromSeconds(sizeToConvert*completeAnimationDuration);
        }
    }
}
