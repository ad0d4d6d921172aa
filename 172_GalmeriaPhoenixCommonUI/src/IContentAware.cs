/*
 * Reports whether there is content to show and whether it is enabled, with a change event.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IContentAware
    {
        bool HasContentToShow { get; }

        bool IsEnabled { get; }

        event EventHandler IsEnabledChanged;
    }
}
