namespace Galmeria.Phoenix
{
    using System;

    /// <summary>
    /// Test methods with this attribute are hazard testcases.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HazardTestAttribute : Attribute
    {
        /// <summary>Constructor</summary>
        /// <param name="hazardId">The hazard id (RQM id) for the hazard</param>
        public HazardTestAttribute(string hazardId) : base()
        { }
    }
}
