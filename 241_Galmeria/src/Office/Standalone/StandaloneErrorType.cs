namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Error type.
    /// </summary>
    public enum StandAloneErrorType
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// Error type: Failed.
        /// </summary>
        Failed = 1,
  
        /// <summary>
        /// Error type: space usage warning.
        /// </summary>
        SpaceUsageWarning = 2,
  
        /// <summary>
        /// Error type: SqlServerTimeout
        /// </summary>
        SqlServerTimeout = 3,
      
        /// <summary>
        /// Error type: Unsupported database version.
        /// </summary>
        UnsupportedDatabaseVersion = 4
    }
}
