/*
 * Decides whether an instrument is usable in the current mode. It must be supported, and either
 * support remote assistance mode or remote assistance must be off. The remote assistance status is
 * resolved lazily and read only when the instrument lacks remote assistance support.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    [Export(typeof(IInstrumentSupportHelper))]
    public class InstrumentSupportHelper : IInstrumentSupportHelper
    {
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;

        [ImportingConstructor]
        public InstrumentSupportHelper(Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
        {
            this.remoteAssistanceStatus = remoteAssistanceStatus;
        }

        public bool IsInstrumentSupportedInCurrentMode(IInstrumentData instrumentData)
        {
            return instrumentData.IsSupported && (instrumentData.IsSupportedInRemoteAssistanceMode || remoteAssistanceStatus.Value.IsOff);
        }
    }
}
