using System;

namespace Galmeria.Phoenix.DataDictionary
{
    /// <summary>
    /// Add an audit trail to all class, method and property definitions that can be used for documentation purposes, 
    /// validation in test and CI setup and to detect changes between versions
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public class DataDictionaryAttribute : Attribute
    {
        /// <summary>
        /// e.g. Data, Process and System. Use the Type constants
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Data purpose, e.g. to show the users information, store settings for a session or something else
        /// </summary>
        public string Purpose { get; set; }

        /// <summary>
        /// Describe if the contents is personal data or if it is non personal data
        /// </summary>
        public Sensitivity DataSensitivity { get; set; }

        /// <summary>
        /// Free text field to add any relevant information to for the auditor 
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Description of the API or the property. 
        /// Could contain the product documentation based on Doxygen or FSML requirement ids
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Name of the requirementId
        /// </summary>
        public string DocumentationKey { get; set; }

        /// <summary>
        /// If related to a specific service or command in the backend
        /// </summary>
        public string Service { get; set; } = "Godzilla";

        /// <summary>
        /// Person responsible for the data
        /// </summary>
        public string Stakeholder { get; set; }

        /// <summary>
        /// Manager approval for the exceptions in the data privacy impact assessment
        /// </summary>
        public string Approver { get; set; }

        /// <summary>
        /// Related to the product version, including hotfix release, when this element is added
        /// </summary>
        public string ValidFrom { get; set; }

        /// <summary>
        /// Related to the product version, including hotfix release, when this element is removed
        /// </summary>
        public string ValidTo { get; set; }
           

        /// <summary>
        /// Retention time after session is removed from the session database
        /// </summary>
        public int Retention { get; set; } = -1;

        /// <summary>
        /// True by default, so marked members count as logged unless they opt out.
        /// </summary>
        public bool IsLogging { get; set; } = true;
    }

    /// <summary>
    /// Use when a method or property is missing a <see cref="DataDictionaryAttribute"/> but it should be ignored for logging and privacy impact assessments. 
    /// It can, for example, be used for unit test related code, simulator specific assemblies, code that must exist 
    /// but will not be used, etc.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public class DataDictionaryValidateIgnoreAttribute : Attribute
    {
        /// <summary>
        /// Document why this method should be ignored
        /// </summary>
        public string Reason { get; }

        /// <summary>
        /// Ignore a method or property for logging and privacy impact
        /// </summary>
        /// <param name="reason"></param>
        public DataDictionaryValidateIgnoreAttribute(string reason)
        {
            // The reason is stored as given; null or empty is not rejected.
            Reason = reason;
        }
    }
}
