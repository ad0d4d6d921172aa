namespace Galmeria.Phoenix
{
    using System;

    /// <summary>
    /// Test methods and classes with this attribute are related to a RQM item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class RQMAttribute : Attribute
    {
        /// <summary>Constructor</summary>
        /// <param name="defectId">The defect id</param>
        public RQMAttribute(int defectId) : base()
        { }

        /// <summary>Constructor</summary>
        /// <param name="defectId">The defect id</param>
        /// <param name="defectLink">The defect link</param>
        public RQMAttribute(int defectId, string defectLink) : base()
        { }
    }
}
