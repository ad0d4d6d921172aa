/*
 * Models one audiogram measurement: a hearing level in dB HL at a frequency in Hz, with an
 * optional tag. Points compare by value and print a readable description. Value and
 * MeasurementPointTag go through the base class backing store, while Frequency is a plain
 * auto-property.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public class AudiogramPoint : NotifyPropertyChanged
    {
        public double Frequency { get; set; }

        public double Value
        {
            get => GetBackingValue<double>();
            set => SetBackingValue(value);
        }

        public string MeasurementPointTag
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AudiogramPoint) obj);
        }

        public bool Equals(AudiogramPoint other)
        {
            // A difference below double.Epsilon can only be zero, so both numbers must match
            // exactly. A point whose Frequency or Value is NaN equals no other point.
            return Math.Abs(Frequency - other.Frequency) < double.Epsilon && Math.Abs(Value - other.Value) < double.Epsilon && string.Equals(MeasurementPointTag, other.MeasurementPointTag);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Frequency.GetHashCode();
                hashCode = (hashCode * 397) ^ Value.GetHashCode();
                hashCode = (hashCode * 397) ^ (MeasurementPointTag != null ? MeasurementPointTag.GetHashCode() : 0);
                return hashCode;
            }
        }
        public override string ToString()
        {
            // The three format sections round to whole decibels and print a negative value that
            // rounds to zero as 0. For example, Value 25.4 at Frequency 1000 gives "25 dB HL @
            // 1000 Hz", and -0.3 gives "0 dB HL".
            var description = string.Format(CultureInfo.InvariantCulture, "{0:0;-0;0} dB HL @ {1} Hz", Value, Frequency);
            if (!string.IsNullOrEmpty(MeasurementPointTag))
            {
                description = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", description, MeasurementPointTag);
            }
            return description;
        }
    }
}
