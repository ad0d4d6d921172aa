/*
 * Exposes a close flag and a wait-indicator flag, each with its own change event, plus Evaluate
 * and Cleanup.
 */
using System;

namespace Galmeria.Phoenix.CommonUI.Support.Entertainment
{
    public interface IShouldClose
    {
        bool ShouldClose { get; }
        event EventHandler ShouldCloseChanged;

        bool UseWaitIndicator { get; set; }
        event EventHandler UseWaitIndicatorChanged;

        void Evaluate();

        void Cleanup();
    }
}
