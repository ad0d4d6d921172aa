using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.TextChat;

/// <summary>
/// The text messages channel: its callbacks and the chat messages received on it.
/// </summary>
internal interface ITextChatTracker : IRemoteAssistanceCloudTransportCallbacks<TextChatEventData>, ICloudCommunicationTracker<TextChatEventData>
{
}
