/*
 * Declares a text chat with an observable message history and an editable draft; a message is sent
 * either from the draft or from given text.
 */
using System.Threading.Tasks;
using DynamicData.Binding;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;

public interface ITextChatMessenger
{
    IObservableCollection<ChatMessage> ChatHistory { get; }

    string Draft { get; set; }

    Task SendDraftMessage();

    Task SendMessage(string message);

    void ClearChat();
}
