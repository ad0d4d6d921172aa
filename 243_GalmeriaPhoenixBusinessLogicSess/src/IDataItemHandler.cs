namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System.Collections.Generic;

    using Galmeria.Phoenix.BusinessLogic.Office;

    /// <summary>
    /// One handler per DataItemType; it builds the items to save, restores them into a session, and
    /// checks or upgrades their content version.
    /// </summary>
    internal interface IDataItemHandler
    {
        DataItemType SupportedDataType
        {
            get;
        }

        /// <summary>
        /// Creates the data to save.
        /// </summary>
        /// <param name="sessionData">
        /// The session Data.
        /// </param>
        /// <returns>
        /// List of data items to be created
        /// </returns>
        PersistentData[] Create(SessionData sessionData);
        void SetToSession(PersistentData data, SessionData sessionData);
        /// <summary>
        /// When performUpgrade is false this only reports whether the version can be handled; when
        /// it is true it may also upgrade the item.
        /// </summary>
        bool HandleVersion(DataItem dataItem, OfficePersister.XmlContentVersion versions, bool performUpgrade);
        LoadResult Validate(DataItem dataItem);
    }
}
