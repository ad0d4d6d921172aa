// Stand-in for CommunityToolkit.Maui (not served): behaviours.
using System.Reflection;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>Behaviour whose BindingContext follows the attached view's.</summary>
public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
{
    protected TView? View { get; private set; }

    protected override void OnAttachedTo(TView bindable)
    {
        base.OnAttachedTo(bindable);
        View = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnViewBindingContextChanged;
    }

    protected override void OnDetachingFrom(TView bindable)
    {
        bindable.BindingContextChanged -= OnViewBindingContextChanged;
        View = null;
        base.OnDetachingFrom(bindable);
    }

    private void OnViewBindingContextChanged(object? sender, EventArgs e) => BindingContext = View?.BindingContext;
}

/// <summary>Runs Command when the named event of the attached view fires.</summary>
public class EventToCommandBehavior : BaseBehavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), propertyChanged: OnEventNamePropertyChanged);
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
    public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

    private static readonly MethodInfo OnTriggerHandledMethod = typeof(EventToCommandBehavior).GetMethod(nameof(OnTriggerHandled), BindingFlags.Instance | BindingFlags.NonPublic)!;
    private Delegate? _eventHandler;
    private EventInfo? _eventInfo;

    public string? EventName { get => (string?)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
    public ICommand? Command { get => (ICommand?)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object? CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public IValueConverter? EventArgsConverter { get => (IValueConverter?)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        RegisterEvent();
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        UnregisterEvent();
        base.OnDetachingFrom(bindable);
    }

    private static void OnEventNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var behavior = (EventToCommandBehavior)bindable;
        behavior.UnregisterEvent();
        behavior.RegisterEvent();
    }

    private void RegisterEvent()
    {
        if (View is null || string.IsNullOrEmpty(EventName))
        {
            return;
        }
        _eventInfo = View.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: couldn't resolve the event {EventName}", nameof(EventName));
        _eventHandler = OnTriggerHandledMethod.CreateDelegate(_eventInfo.EventHandlerType!, this);
        _eventInfo.AddEventHandler(View, _eventHandler);
    }

    private void UnregisterEvent()
    {
        if (_eventInfo != null && _eventHandler != null && View != null)
        {
            _eventInfo.RemoveEventHandler(View, _eventHandler);
        }
        _eventInfo = null;
        _eventHandler = null;
    }

    private void OnTriggerHandled(object? sender = null, object? eventArgs = null)
    {
        var parameter = CommandParameter ?? EventArgsConverter?.Convert(eventArgs, typeof(object), null, null) ?? eventArgs;
        var command = Command;
        if (command?.CanExecute(parameter) ?? false)
        {
            command.Execute(parameter);
        }
    }
}

/// <summary>Tints the image of the attached Image/ImageButton (the tint is applied by the platform's image handler).</summary>
public class IconTintColorBehavior : BaseBehavior<View>
{
    public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

    /// <summary>
    /// Setting TintColor in this stub only stores the value, and nothing tints the image; the
    /// toolkit's behaviour applies the tint to the attached Image or ImageButton and updates it
    /// when TintColor changes.
    /// </summary>
    public Color? TintColor { get => (Color?)GetValue(TintColorProperty); set => SetValue(TintColorProperty, value); }
}
