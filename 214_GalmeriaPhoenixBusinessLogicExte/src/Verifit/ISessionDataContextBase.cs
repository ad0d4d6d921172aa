/*
 * Combines a session-data transaction with IDisposable and can start another
 * ISessionDataTransaction.
 */
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using System;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal interface ISessionDataContextBase : ISessionDataTransaction, IDisposable
    {
        ISessionDataTransaction StartTransaction();
    }
}
