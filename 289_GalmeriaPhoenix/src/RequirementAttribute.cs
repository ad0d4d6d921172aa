namespace Galmeria.Phoenix
{
    using System;

    /// <summary>
    /// Test methods with this attribute are requirement testcases.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class RequirementAttribute : Attribute
    {
        /// <summary>Constructor</summary>
        /// <param name="requirementId">The requirement id (RQM id) for the requirement</param>
        public RequirementAttribute(string requirementId) : base()
        { }
    }
}
