/*
 * Session-data transaction that adds an asynchronous commit taking
 * CommitSessionDataTransactionSettings, beside the inherited Commit and Rollback.
 */
#nullable enable
using System;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IConnectivitySessionDataTransaction : ISessionDataTransaction, IDisposable
{
    Task CommitAsync(CommitSessionDataTransactionSettings settings);
}
