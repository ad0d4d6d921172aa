using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Marks a view-model property whose changes the views observe.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ObservablePropertyAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets a value indicating whether a change of the property is announced (true unless set).
        /// </summary>
        public bool NotifyOnChange { get; set; } = true;
    }
}
