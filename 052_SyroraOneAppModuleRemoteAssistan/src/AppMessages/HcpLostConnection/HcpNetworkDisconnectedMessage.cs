/*
 * A message type for the HCP network-disconnected notice. It gets its Id from
 * AppMessageId.HcpNetworkDisconnected and compares by the base class's default equality
 * components.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages.HcpLostConnection;

public class HcpNetworkDisconnectedMessage : AppMessage
{
    public override AppMessageId Id => AppMessageId.HcpNetworkDisconnected;

    protected override IEnumerable<object> EqualityComponents => DefaultEqualityComponents;
}
