/*
 * Describes a confirmation: header and content given as resource keys or as resolver functions,
 * its commands, severity, two inline banners (one of them named bottom), a topmost flag, the ids
 * of the default-on-close and primary commands, and option commands.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IConfirmationData
    {
        string HeaderKey { get; }

        string ContentKey { get; }

        Func<string> HeaderResolver { get; }

        Func<string> ContentResolver { get; }

        /// <summary>
        /// Commands are offered twice: here as a name-to-action dictionary, and below as a list of
        /// IUICommand objects.
        /// </summary>
        IDictionary<string, Action> Commands { get; }

        IEnumerable<IUICommand> CommandsList { get; }

        Severity Severity { get; }

        IInlineBanner InlineBanner { get; }

        IInlineBanner BottomInlineBanner { get; }

        bool IsTopmost { get; }

        string DefaultKeyCommandOnClose { get; }
         
        string PrimaryCommandId { get; }

        IEnumerable<IUICommand> OptionsCommands { get; }
    }
}
