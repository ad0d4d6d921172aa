/*
 * Tells subscribers whether a view was actually shown to the user or was closed before that
 * happened. The constructor hooks the owner's Loaded event and changes to its DialogResult
 * attached property. Loaded finds the parent window and waits for its ContentRendered, which
 * raises RenderedToUser. A DialogResult change before that raises ClosedBeforeRendered. After
 * either path the notifier counts as processed and refuses new subscribers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI;

public sealed class DefaultRenderNotifier : IRenderNotifier
{
    private readonly FrameworkElement owner;
    /// <summary>
    /// Descriptor for the DialogResult attached property on the owner's runtime type, used to
    /// notice a dialog result being set on the owner.
    /// </summary>
    private readonly DependencyPropertyDescriptor dialogResult;
    private Window parentWindow;
    private bool hasBeenRendered;
    private bool processingFinished;
    private EventHandler rendered;
    private EventHandler closedBeforeRendered;

    /// <summary>
    /// Subscribing throws once processing has finished, because neither event is raised after that
    /// point.
    /// </summary>
    public event EventHandler RenderedToUser
    {
        add
        {
            if (processingFinished)
            {
                throw new InvalidOperationException("Subscribing after the notifier has been processed");
            }

            this.rendered += value;
        }
        remove => this.rendered -= value;
    }

    public event EventHandler ClosedBeforeRendered
    {
        add
        {
            if (processingFinished)
            {
                throw new InvalidOperationException("Subscribing after the notifier has been processed");
            }

            this.closedBeforeRendered += value;
        }
        remove => this.closedBeforeRendered -= value;
    }

    /// <summary>
    /// The constructor subscribes immediately, so it must run before the owner's Loaded fires for
    /// OnLoaded to see it. A null owner fails at the logging line.
    /// </summary>
    public DefaultRenderNotifier(FrameworkElement owner)
    {
		this.Logger().Debug($"Initializing {typeof(DefaultRenderNotifier)} for {owner.GetType().Name}");
		this.owner = owner;
        this.dialogResult = DependencyPropertyDescriptor.FromProperty(DialogExtensions.DialogResultProperty, owner.GetType());
	
        this.owner.Loaded += this.OnLoaded;
        this.dialogResult.AddValueChanged(this.owner, this.OnDialogResultChanged);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender != this.owner)
        {
            throw new ArgumentException("Unexpected sender. Should only got this from the owner view");
        }

        // If no Window ancestor exists yet, the Loaded handler stays attached and tries again on
        // the next Loaded.
        this.parentWindow = this.owner.FindVisualParent<Window>();
        if (this.parentWindow != null)
        {
            this.owner.Loaded -= this.OnLoaded;
            this.parentWindow.ContentRendered += this.OnParentRendered;
        }
    }

    private void OnParentRendered(object sender, EventArgs e)
    {
        if (sender != this.parentWindow)
        {
            throw new ArgumentException("Unexpected sender. Should only got this from the owner's parent window");
        }

        // Unsubscribes first so a later ContentRendered of the same window does nothing.
        this.parentWindow.ContentRendered -= this.OnParentRendered;
        // hasBeenRendered keeps RenderedToUser from being raised more than once.
        if (!this.hasBeenRendered)
        {
            this.Logger().Debug(this.owner.GetType().Name + " rendered");
            this.hasBeenRendered = true;
            this.rendered?.Invoke(this.owner, EventArgs.Empty);
        }

        this.processingFinished = true;
    }

    private void OnDialogResultChanged(object sender, EventArgs e)
    {
        // The first dialog-result change detaches both owner hooks. If rendering already happened,
        // it only marks processing as finished.
        this.dialogResult.RemoveValueChanged(this.owner, this.OnDialogResultChanged);
        this.owner.Loaded -= this.OnLoaded;

        if (!this.hasBeenRendered)
        {
            if (this.parentWindow != null)
            {
                // parentWindow is still null when the owner never found a Window ancestor, and
                // then there is no ContentRendered hook to remove.
                this.parentWindow.ContentRendered -= this.OnParentRendered;
            }

            this.Logger().Debug(this.owner.GetType().Name + " closed before it was rendered to the user");
            this.closedBeforeRendered?.Invoke(this.owner, EventArgs.Empty);
        }

        this.processingFinished = true;
    }
}
