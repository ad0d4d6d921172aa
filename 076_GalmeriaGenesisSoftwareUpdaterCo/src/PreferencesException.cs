/*
 * Defines a serializable preferences error that adds nothing to SoftwareUpdaterException beyond
 * the standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    [Serializable]
    public class PreferencesException : SoftwareUpdaterException
    {
        public PreferencesException() : base()
        {
        }

        public PreferencesException(string message) : base(message)
        {
        }

        public PreferencesException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Restores state through the base class, because this type adds no fields.
        /// </summary>
        protected PreferencesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
