using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// Marks a class whose calls the call logging leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ClassLogFilterAttribute : Attribute
    {
        /// <summary>
        /// True to leave every member of the class out of the call logging.
        /// </summary>
        public bool ExcludeAll { get; set; }
    }
}
