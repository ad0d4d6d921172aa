namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Upgrades stored HCP preference user data by one version step, from PreviousVersion to
    /// NewVersion, so resolvers can be chained.
    /// </summary>
    public interface IHcpPreferenceSingleVersionResolver
    {
        /// <summary>
        /// Previous version that siplement can handle
        /// </summary>
        Version PreviousVersion
        {
            get;
        }
        /// <summary>
        /// New version into which the original user data is mapped
        /// </summary>
        Version NewVersion
        {
            get;
        }
        /// <summary>
        /// Merge the hcp preference into the original user data
        /// Note: The two input stream cannot be changed
        /// </summary>
        /// <param name="defaultHcpPreferences">The default hcp preference which has been takn into account the new available fields</param>
        /// <param name="originalUserData">The original user data which may be missing some new field</param>
        /// <returns>An XDocument that represent the merged user data</returns>
        XDocument Resolve(
            string defaultHcpPreferences,
            XDocument originalUserData);
    }
}
