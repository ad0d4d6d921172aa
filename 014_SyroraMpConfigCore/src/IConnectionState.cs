using System;
using System.Data;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Interface that defines the state a connection should be in when it is used.
/// </summary>
/// <remarks>
/// Observe the interface is directly exposing some types that one oughtn't see,
/// this is to simplify the code. A couple of popular OR mappers do not provide
/// these interfaces.
/// </remarks>
public interface IConnectionState : IDisposable
{
    /// <summary>
    /// Gets a value indicating whether <see name="Connection"/> is in transition
    /// between 'broken' and 'open'.
    /// </summary>
    bool InTransition();

    /// <summary>
    /// Gets the connection
    /// </summary>
    IDbConnection Connection { get; }

    /// <summary>
    /// Gets the lock object for the connection.
    /// </summary>
    object ConnectionLock { get; }

    /// <summary>
    /// Gets the package ID of the current transaction or
    /// null if no transaction is running
    /// </summary>
    long? TransactionPkgId { get; }

    /// <summary>
    /// Gets the transaction associated with this
    /// connection or null if no transaction running.
    /// </summary>
    IDbTransaction Transaction { get; }

    /// <summary>
    /// Gets or sets the current transaction scope with this connection.
    /// </summary>
    ITransactionScope TransactionScope { get; set; }

    /// <summary>
    /// Starts a transaction in relation to this connection state.
    /// </summary>
    /// <param name="transactionScope">The transaction scope that is active.</param>
    /// <returns>The tranaction object that can be used in queries.</returns>
    IDbTransaction BeginTransaction(ITransactionScope transactionScope);
}
