/*
 * Navigation contract for a remote visit. It covers moving forward and back, plus showing the
 * update, error, lost-connection and in-situ popups. It also covers closing a popup and opening
 * the chat.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Module.RemoteAssistance.Core.Models;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows;

public interface IVisitFlow
{
    Task StartAsync();

    /// <summary>
    /// shouldNotifyHcp: the professional is told that the wearer ends the visit.
    /// </summary>
    Task GoNextAsync(bool shouldNotifyHcp = false);

    Task GoBackAsync();

    Task ShowUpdateAppAsync();

    /// <summary>
    /// The cleanup action runs once the error popup completes, before the visit is closed.
    /// </summary>
    Task ShowSomethingWentWrongAsync(Action cleanUpAction);

    Task ShowEuLostConnectionAsync(EuOfflineParameter parameter);

    Task ShowHcpLostConnectionAsync(bool isInSituMode);

    Task ClosePopupAsync();

    Task GoToChatAsync();

    /// <summary>
    /// The flag is passed as the navigation parameter of the in-situ popup.
    /// </summary>
    Task ShowInSituAsync(bool isHiCorrupted);
}
