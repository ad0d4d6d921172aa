/*
 * Throws on invalid arguments; the string check returns its argument so it can be used inline in
 * an assignment.
 */
using System;

namespace Syrora.SoundStudio.Helpers
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class Validate
    {
        public static void ArgumentIsNotNull(object argument, string argumentName, string message = null)
        {
            if (argument == null)
            {
                // The message form is used only when a message is given.
                throw message == null ? new ArgumentNullException(argumentName) : new ArgumentNullException(argumentName, message);
            }
        }

        public static string ArgumentIsNotNullOrWhiteSpace(string argument, string argumentName)
        {
            // Null, empty and whitespace-only strings all give ArgumentException, not
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentException("The value must not be empty.", argumentName);
            }

            return argument;
        }
    }
}
