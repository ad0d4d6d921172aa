/*
 * Settings for showing a notification: its thread, host view name, modality, content view, and
 * whether to center it on the shell.
 */
using System.Threading;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IPhoenixNotification
    {
        Thread Thread { get; set; }

        string HostViewName { get; set; }

        bool IsModal { get; set; }

        IView Content { get; set; }

        bool CenterToShell { get; set; } 
    }
}
