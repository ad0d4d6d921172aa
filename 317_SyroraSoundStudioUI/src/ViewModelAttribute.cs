using System;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI
{
    /// <summary>
    /// Declares that the associated class
    /// is a view model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ViewModelAttribute : Attribute
    {
        /// <summary>
        /// The type passed in is stored as given, with no null or kind check.
        /// </summary>
        public ViewModelAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
