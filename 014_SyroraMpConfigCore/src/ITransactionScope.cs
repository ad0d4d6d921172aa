namespace Syrora.MpConfig.Core
{
    using System;
    using System.Data;

    /// <summary>
    /// Ties a database transaction to one configuration package so stored artifacts are linked to
    /// it. Disposing ends the scope; callers should check IsCompleted before assuming a commit took
    /// place.
    /// </summary>
    public interface ITransactionScope : IDisposable
    {
        /// <summary>
        /// Gets or sets the active MPCONFIGPACKAGES_ID (i.e. what the name of the downloaded configuration package was defined as).
        /// This will be passed along to downstream calls and thus IDbTransactions via the TransactionScope artefact to ensure that provided 
        /// configuration artefacts are properly linked with eachother and not mixed into a hidden multi-configuration-package blob.
        /// </summary>
        long? ActivePackageId { get; set; }
        
        /// <summary>
        /// Gets the underlying transaction data
        /// </summary>
        IDbTransaction Transaction { get; }

        /// <summary>
        /// Occurs when the transaction scope is closed.
        /// Useful for closing any other scoped resources, such as Data Readers
        /// </summary>
        event Action TransactionScopeOnClose;

        /// <summary>
        /// Commits the database transaction. 
        /// If a commit has already happened, will do nothing
        /// </summary>
        void Commit();

        /// <summary>
        /// Rolls back the database transaction.
        /// If a commit has already happened, the commit will not be reversed
        /// </summary>
        void Rollback();

        /// <summary>
        /// Indicates whether a Commit or Rollback has occurred
        /// </summary>
        bool IsCompleted();
    }
}
