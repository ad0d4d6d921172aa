namespace Galmeria.Phoenix.Application.Bootstrapper
{
    using System;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.Office;

    /// <summary>
    /// The office connection the bootstrapper sets up at the start: the connection key of the fitting context and the
    /// Noah disconnect request that came before the shell could handle it.
    /// </summary>
    internal interface IOfficeSetup : IDisposable
    {
        OfficeConnectionKey ConnectionKey { get; }

        NoahDisconnectRequestEvent CachedNoahDisconnectRequestEvent { get; set; }

        void InitializeOffice();

        void ResetEvents();
    }
}
