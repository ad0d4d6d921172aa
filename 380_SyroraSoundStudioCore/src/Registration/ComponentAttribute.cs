using System;

namespace Syrora.SoundStudio.Registration
{
    /// <summary>
    /// Marks a class that <see cref="AutoRegisteringModule"/> registers in the container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ComponentAttribute : Attribute
    {
        public ComponentAttribute(Lifecycle lifeCycle = Lifecycle.Transient, Ownership ownership = Ownership.Internal, params Type[] registeredAs)
        {
            Lifecycle = lifeCycle;
            Ownership = ownership;
            RegisteredAs = registeredAs ?? new Type[0];
        }

        public Lifecycle Lifecycle { get; set; }

        public Ownership Ownership { get; set; }

        /// <summary>
        /// The services the component is registered as; when empty, the class itself and all its interfaces.
        /// </summary>
        public Type[] RegisteredAs { get; set; }
    }
}
