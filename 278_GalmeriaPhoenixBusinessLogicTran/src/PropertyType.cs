/*
 * Holds the rules for one value: an inclusive numeric range, a rounding precision, an optional
 * list of allowed strings and an optional UTF-8 byte limit. The Validate and ValidateInt overloads
 * coerce scalars, vectors, jagged matrices and strings to those rules by rounding, clamping or
 * truncating. The IsValid overloads only check and never change a value. The string check reuses
 * Validate, so a string counts as too long exactly when truncation would shorten it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    public class PropertyType
    {
        public Type ValueType { get; set; }

        public double MaxValue { get; set; }

        public double MinValue { get; set; }

        public int Precision { get; set; }

        public string[] Restrictions { get; set; }

        public int MaxBytes { get; set; } = 0;
        
        /// <summary>
        /// The defaults span the whole double range, so clamping has no effect until a caller
        /// narrows it, and Precision 0 rounds to whole numbers. MaxBytes starts at 0, which turns
        /// string truncation off.
        /// </summary>
        public PropertyType()
        {
            MaxValue = double.MaxValue;
            MinValue = double.MinValue;
            Precision = 0;
        }

        /// <summary>
        /// A null outer array returns null; each row is rounded and clamped element by element into
        /// new arrays.
        /// </summary>
        public double[][] Validate(double[][] value)
        {
            return value?.Select(e => e.Select(RoundAndClip).ToArray()).ToArray();
        }

        public int ValidateInt(double value)
        {
            return RoundAndClipInt(value);
        }

        public double Validate(double value)
        {
            return RoundAndClip(value);
        }

        public double[] Validate(double[] value)
        {
            return value?.Select(RoundAndClip).ToArray();
        }

        public int[] ValidateInt(double[] value)
        {
            return value?.Select(RoundAndClipInt).ToArray();
        }

        public int[][] ValidateInt(double[][] value)
        {
            return value?.Select(e => e.Select(RoundAndClipInt).ToArray()).ToArray();
        }

        /// <summary>
        /// Only a positive MaxBytes and a non-empty string trigger truncation; otherwise the input
        /// comes back unchanged.
        /// </summary>
        public string Validate(string value)
        {
            if (this.MaxBytes <= 0 || string.IsNullOrEmpty(value))
            {
                return value;
            }

            return this.TruncateToMaxBytes(value);
        }

        private string TruncateToMaxBytes(string value)
        {
            var truncatedString = value;
            var byteCount = System.Text.Encoding.UTF8.GetBytes(value).Length;
            var valueStringLength = value.Length;

            // Take a guess at how many chars will get us close
            var curentStringLength = System.Convert.ToInt32(Math.Floor(Math.Min(this.MaxBytes / 4.0, value.Length / 4.0)));

            // The start length is safe because a UTF-16 char never takes more than 3 UTF-8 bytes,
            // so MaxBytes/4 chars fit. The loop grows the prefix one char at a time until it would
            // exceed MaxBytes. Example: "abcdef" with MaxBytes 4 starts at 1 and keeps "a", "ab",
            // "abc", "abcd", then stops at "abcde" (5 bytes).
            do
            {
                var reducedStringToTest = value.Substring(0, curentStringLength);
                var newByteCount = System.Text.Encoding.UTF8.GetBytes(reducedStringToTest).Length;

                if (newByteCount > this.MaxBytes)
                {
                    break;
                }

                curentStringLength++;
                truncatedString = reducedStringToTest;
            }
            while (curentStringLength <= valueStringLength);

            // A prefix can end between the two halves of a surrogate pair, so a dangling half is
            // dropped here.
            truncatedString = this.TruncateLastSingleSurrogateChar(truncatedString, ref curentStringLength);

            return truncatedString;
        }

        /**
         * Takes last character of a string if it is part of UTF-16, if the length of the trailing surrogates (String is a sequence of UTF-16 chars)
         * isn't even, the last char is removed because it has no partner in the target string
         */
        private string TruncateLastSingleSurrogateChar(string value, ref int stringLength)
        {
            // Example: "x" plus a lone high surrogate has a trailing surrogate run of 1, so the
            // flag stays true and the last char is removed. "x" plus a full pair has a run of 2,
            // the flag flips to false, and the string is kept.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var subStringLength = value.Length - 1;

            if (!char.IsSurrogate(value[subStringLength]))
            {
                return value;
            }

            var isValidStringLength = true;

            for (var currentStringLength = subStringLength - 1; currentStringLength >= 0; currentStringLength--)
            {
                if (char.IsSurrogate(value[currentStringLength]))
                {
                    isValidStringLength = !isValidStringLength;
                }
                else
                {
                    break;
                }
            }

            if (!isValidStringLength)
            {
                return value;
            }

            stringLength--;

            return value.Remove(subStringLength);
        }

        /// <summary>
        /// Math.Round uses banker's rounding, so with Precision 0 and range 0..10 the value 12.5
        /// rounds to 12 and is then clamped to 10. Math.Round throws when Precision is outside
        /// 0..15.
        /// </summary>
        private double RoundAndClip(double value)
        {
            return Clip(Math.Round(value, this.Precision), this.MinValue, this.MaxValue);
        }

        private int RoundAndClipInt(double value)
        {
            return (int)Clip(Math.Round(value, this.Precision), this.MinValue, this.MaxValue);
        }

        private static double Clip(double value, double min, double max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// Both bounds are inclusive, and NaN fails both comparisons, so it is reported as invalid.
        /// </summary>
        public bool IsValid(double value)
        {
            return MinValue <= value && value <= MaxValue;
        }

        public bool IsValid(int value)
        {
            return MinValue <= value && value <= MaxValue;
        }

        /// <summary>
        /// A null array is invalid, while an empty array is valid because All is true for no
        /// elements.
        /// </summary>
        public bool IsValid(double[] value)
        {
            return value != null && value.All(this.IsValid);
        }

        public bool IsValid(int[] value)
        {
            return value != null && value.All(this.IsValid);
        }

        public bool IsValid(double[][] value)
        {
            return value != null && value.All(this.IsValid);
        }

        public bool IsValid(int[][] value)
        {
            return value != null && value.All(this.IsValid);
        }

        /// <summary>
        /// With a non-empty Restrictions list, the string must match an entry exactly
        /// (case-sensitive) and must also fit MaxBytes.
        /// </summary>
        public bool IsValid(string value)
        {
            if (value == null)
            {
                return false;
            }

            if (this.Restrictions == null || !this.Restrictions.Any())
            {
                return this.LengthIsValid(value);
            }

            return this.Restrictions.Contains(value) && this.LengthIsValid(value);
        }

        /// <summary>
        /// The length comparison fails only when Validate has shortened the string, that is, when
        /// it exceeds MaxBytes in UTF-8.
        /// </summary>
        private bool LengthIsValid(string value)
        {
            return value == null || value.Length == this.Validate(value).Length;
        }
    }
}
