/*
 * Models one measurement as a value at a frequency, with equality based on both numbers and a text
 * form that is the same in every culture.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class AudiologicalPoint : NotifyPropertyChanged
    {
        public double Frequency { get; set; }

        /// <summary>
        /// Unlike Frequency, which is a plain auto-property, Value is read and written through the
        /// base class's backing-value helpers.
        /// </summary>
        public double Value
        {
            get => GetBackingValue<double>();
            set => SetBackingValue(value);
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (other.GetType() != GetType())
                return false;

            return Equals((AudiologicalPoint)other);
        }

        public bool Equals(AudiologicalPoint other)
        {
            return Math.Abs(Frequency - other.Frequency) < double.Epsilon && Math.Abs(Value - other.Value) < double.Epsilon;
        }

        public override int GetHashCode()
        {
            return Frequency.GetHashCode() * 397 ^ Value.GetHashCode();
        }

        public override string ToString()
        {
            // The invariant culture keeps the decimal point fixed, so Value 12.5 at Frequency 1000
            // formats as "12.5 @ 1000 Hz" whatever the current culture.
            return string.Format(CultureInfo.InvariantCulture, "{0} @ {1} Hz", Value, Frequency);
        }
    }
}
