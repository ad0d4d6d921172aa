using System;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// The value is lazy, so it is built only when first read and then reused.
    /// </summary>
    internal class ConstantValueDefinition<T> : ConstantDefinition
        where T : class
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public Lazy<T> Value { get; set; }
    }
}
