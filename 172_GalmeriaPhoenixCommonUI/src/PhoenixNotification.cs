/*
 * Plain settable data for one popup request: the originating thread, host view name, content,
 * modality and whether to center on the shell.
 */
using System.Threading;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public class PhoenixNotification : IPhoenixNotification
    {
        public Thread Thread { get; set; }

        public string HostViewName { get; set; }

        public bool IsModal { get; set; }

        public IView Content { get; set; }

        public bool CenterToShell { get; set; }
    }
}
