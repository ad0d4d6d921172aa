/*
 * Base types for notification descriptions. A subclass of Notification<T> supplies the title,
 * text, icons, sound, behaviour and channel for one model type T, and can read the model through
 * Model.
 */
using System.Collections.Immutable;
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Lib.UI.Notifications;

public abstract class Notification
{
    /// <summary>
    /// The private protected constructor limits direct subclasses of the non-generic type to this
    /// assembly, so outside code derives from Notification&lt;T&gt;.
    /// </summary>
    private protected Notification() { }
}

public abstract class Notification<T> : Notification
    where T : INotificationModel
{
    public abstract string Title { get; }

    public virtual string? ContentText => null;

    public virtual string SubText => string.Empty;

    public virtual string IconName => "ic_small_notification";

    public virtual bool IsDefaultSoundEnabled => true;

    public virtual bool IsDefaultVibrateEnabled => true;

    public virtual bool IsAutoCancelEnabled => true;

    public virtual bool IsOngoing => false;

    public virtual NotificationChannel? Channel => null;

    /// <summary>
    /// Null until HandleModel runs. The service calls HandleModel before reading any property, so
    /// properties can be computed from Model.
    /// </summary>
    protected T? Model { get; private set; }

    internal void HandleModel(T model) => Model = model;

    /// <summary>
    /// Keys are action ids.
    /// </summary>
    public virtual IDictionary<string, string> ActionTexts => ImmutableDictionary<string, string>.Empty;

    public virtual string? LargeIconName { get; protected set; }
}
