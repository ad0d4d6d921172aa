using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// The ImplementationVersion attribute.
    /// </summary>
    /// <remarks>
    /// <para>Use in order to attach an implementation version number to a service implementation class.</para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ImplementationVersionAttribute : Attribute
    {
       // implements an implementation version, i.e. a version number
       // attached to a service implementation class

        /// <summary>
        /// Initializes a new instance of the <see cref="ImplementationVersionAttribute"/> class.
        /// </summary>
        /// <param name="major">The major.</param>
        /// <param name="minor">The minor.</param>
        public ImplementationVersionAttribute(int major, int minor)
        {
            // Version(major, minor) throws ArgumentOutOfRangeException for negative parts.
            this.ImplementationVersion = new Version(major, minor);
        }

        /// <summary>
        /// Gets the implementation version.
        /// </summary>
        /// <value>The implementation version.</value>
        public Version ImplementationVersion { get; private set; }
    }
}
