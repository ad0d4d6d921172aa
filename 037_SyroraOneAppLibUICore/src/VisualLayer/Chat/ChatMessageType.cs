/*
 * Direction of a chat message: incoming or outgoing.
 */
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;

public enum ChatMessageType
{
    Incoming,
    Outgoing
}
