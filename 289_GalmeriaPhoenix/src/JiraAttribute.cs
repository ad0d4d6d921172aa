namespace Galmeria.Phoenix
{
    using System;

    /// <summary>
    /// Test methods and classes with this attribute are related to a jira/requirement.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class JiraAttribute : Attribute
    {
        /// <summary>Constructor</summary>
        /// <param name="jiraId">The jira id</param>
        public JiraAttribute(string jiraId) : base()
        { }

        /// <summary>Constructor</summary>
        /// <param name="jiraId">The jira id</param>
        /// <param name="jiraLink">The jira link</param>
        public JiraAttribute(string jiraId, string jiraLink) : base()
        { }
    }
}
