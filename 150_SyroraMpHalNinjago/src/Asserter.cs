/*
 * Guard helpers that each test one condition on an argument and, when it fails, throw
 * ArgumentNullException for the null check or ArgumentException for every other check. A caller
 * passes the parameter name and may add a message. Each method returns nothing and has no effect
 * when the condition holds, so it is called at the top of a method before any state changes. When
 * the message is null or empty, the exception is built from the parameter name alone; otherwise
 * both strings are passed to it.
 */
using System;

namespace Syrora.MpHal.Ninjago
{
    /// <summary>
    /// Guard methods that throw argument exceptions when a condition is not met.
    /// </summary>
    public static class Asserter
    {
        /// <summary>
        /// Only a null reference fails; T is limited to reference types, so value types cannot be
        /// passed.
        /// </summary>
        public static void IsNotNull<T>(T value, string paramName, string? message = null) where T : class
        {
            if (value is null)
            {
                if (string.IsNullOrEmpty(message))
                {
                    throw new ArgumentNullException(paramName);
                }

                throw new ArgumentNullException(paramName, message);
            }
        }

        public static void IsNull<T>(T value, string paramName, string? message = null) where T : class
        {
            if (value is not null)
            {
                if (string.IsNullOrEmpty(message))
                {
                    throw new ArgumentException(paramName);
                }

                throw new ArgumentException(paramName, message);
            }
        }

        /// <summary>
        /// Fails when CompareTo returns zero or less, so a value equal to compareTo is rejected: 5
        /// against 5 throws.
        /// </summary>
        public static void IsGreaterThan<T>(T value, T compareTo, string paramName, string? message = null) where T : IComparable<T>
        {
            if (value.CompareTo(compareTo) <= 0)
            {
                if (string.IsNullOrEmpty(message))
                {
                    throw new ArgumentException(paramName);
                }

                throw new ArgumentException(paramName, message);
            }
        }

        /// <summary>
        /// Fails only when CompareTo is greater than zero, so an equal value passes: 5 against 5
        /// returns, 6 against 5 throws.
        /// </summary>
        public static void IsLessThan<T>(T value, T compareTo, string paramName, string? message = null) where T : IComparable<T>
        {
            if (value.CompareTo(compareTo) > 0)
            {
                if (string.IsNullOrEmpty(message))
                {
                    throw new ArgumentException(paramName);
                }

                throw new ArgumentException(paramName, message);
            }
        }

        /// <summary>
        /// Compares with the value's own Equals override, so T needs no IComparable constraint.
        /// </summary>
        public static void AreEqual<T>(T value, T compareTo, string paramName, string? message = null)
        {
            if (!value!.Equals(compareTo))
            {
                if (string.IsNullOrEmpty(message))
                {
                    throw new ArgumentException(paramName);
                }

                throw new ArgumentException(paramName, message);
            }
        }

        public static void IsTrue(bool value, string paramName, string? message = null)
        {
            if (!value)
            {
                if (string.IsNullOrEmpty(message))
                {
                    throw new ArgumentException(paramName);
                }

                throw new ArgumentException(paramName, message);
            }
        }

        public static void IsFalse(bool value, string paramName, string? message = null)
        {
            if (value)
            {
                if (string.IsNullOrEmpty(message))
                {
                    throw new ArgumentException(paramName);
                }

                throw new ArgumentException(paramName, message);
            }
        }
    }
}
