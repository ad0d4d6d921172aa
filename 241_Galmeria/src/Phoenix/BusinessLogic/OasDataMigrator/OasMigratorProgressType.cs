namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// Progress type enumerator.
    /// </summary>
    public enum OasMigratorProgressType
    {
        /// <summary>
        /// Progress type: Started.
        /// </summary>
        Started,
      
        /// <summary>
        /// Progress type: Progress.
        /// </summary>
        Progress,
      
        /// <summary>
        /// Progress type: Finished.
        /// </summary>
        Finished,
      
        /// <summary>
        /// Progress type: Aborted.
        /// </summary>
        Aborted
    }
}
