namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// Error types.
    /// </summary>
    // ReSharper disable InconsistentNaming
    public enum OasMigratorErrorType
    {
        /// <summary>
        /// Unsupported Module ID
        /// </summary>
        UnsupportedModuleId = 0,
      
        /// <summary>
        /// Unsupported action ID
        /// </summary>
        UnsupportedActionId,
      
        /// <summary>
        /// Missing selection action
        /// </summary>
        MissingSelectionAction,
      
        /// <summary>
        /// Missing fitting action
        /// </summary>
        MissingFittingAction,
      
        /// <summary>
        /// Invalid session
        /// </summary>
        InvalidSession,
      
        /// <summary>
        /// Sessions from other manufacturer
        /// </summary>
        SessionsFromOtherManufacturer,
      
        /// <summary>
        /// The unknown error.
        /// </summary>
        UnknownError,
    }
    // ReSharper restore InconsistentNaming
}
