/*
 * Wraps an int that lies in 0..100: Create returns null for null input or out-of-range values, and
 * a Percentage converts implicitly back to int.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syrora.OneApp.Lib.InternalFramework
{
    public readonly struct Percentage
    {
        public int Value { get; }
        /// <summary>
        /// Private, so values only come through the range-checked Create; default(Percentage) still
        /// exists, with Value 0.
        /// </summary>
        private Percentage(int value) => Value = value;

        public static Percentage? Create(int value) => value switch
        {
            < 0 => null,
            > 100 => null,
            _ => new Percentage(value),
        };

        public static Percentage? Create(int? value) => value switch
        {
            null => null,
            int val => Create(val)
        };

        public static implicit operator int(Percentage p) => p.Value;

        public bool Equals(Percentage other) => Value == other.Value;

        public override bool Equals(object? obj) => obj is Percentage p && Equals(p);

        public override int GetHashCode() => Value;
    }
}
