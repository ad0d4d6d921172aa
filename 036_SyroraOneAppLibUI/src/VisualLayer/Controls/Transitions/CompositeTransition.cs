/*
 * Chains alert bar transitions and runs them one after another, creating each one lazily on first
 * use. Run shares one cancellation source with Cancel, which stops every child transition and any
 * pending wait. An animated run with an AutoHideDelay waits before each child, so with enter then
 * exit and a delay d, the bar waits d, enters, waits d, and then exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

internal sealed class CompositeTransition : Transition
{
    private readonly List<Lazy<Transition>> _transitions = new();
    private CancellationTokenSource? _delayCancellation;

    public CompositeTransition(AlertBar alertBar)
        : base(alertBar)
    {
    }

    public CompositeTransition AddTransition(Lazy<Transition> transition)
    {
        _transitions.Add(transition);

        return this;
    }

    protected override string AnimationHandle => "CompositeTransition";


    /// <summary>
    /// Returns null because Run is overridden to drive the child transitions itself.
    /// </summary>
    protected override Animation? CreateAnimation(AlertBarVisualState state, string? text)
    {
        return null;
    }

    public override void RunWithoutAnimation(AlertBarVisualState state, string? text)
    {
        // Applies only the last transition, since its end state is where the chain finishes. An
        // empty list makes this index throw.
        _transitions[^1].Value.RunWithoutAnimation(state, text);
    }

    public override async Task Run(AlertBarUiDescription? description, bool animated)
    {
        try
        {
            // Reuses a source left by an earlier run that was not cancelled, so a single Cancel
            // stops every run that shares it.
            var cancellation = _delayCancellation ??= new CancellationTokenSource();

            foreach (var transition in _transitions.Select(t => t.Value))
            {
                if (cancellation.IsCancellationRequested)
                {
                    break;
                }

                if (animated && description?.AutoHideDelay is {} delay)
                {
                    await Task.Delay(delay, cancellation.Token);
                }

                await transition.Run(description, animated);
            }
        }
        catch (TaskCanceledException)
        {
            // Ignore
        }
    }

    public override void Cancel()
    {
        // Reading Value here also creates any transition that has not been built yet.
        foreach (var transition in _transitions.Select(t => t.Value))
        {
            transition.Cancel();
        }

        _delayCancellation?.Cancel();
        // Cleared so the next Run creates a fresh source that has not been cancelled.
        _delayCancellation = null;
    }
}
