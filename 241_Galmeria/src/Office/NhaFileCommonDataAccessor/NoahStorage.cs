namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Noah storages.
    /// </summary>
    internal enum NoahStorage
    {
        /// <summary>
        /// Unknown Noah storage.
        /// </summary>
        nsUnknown,
      
        /// <summary>
        /// Public Noah storage.
        /// </summary>
        nsPublic,
      
        /// <summary>
        /// Private Noah storage.
        /// </summary>
        nsPrivate
    }
}
