/*
 * Wraps a text field named chatInputTextField with bindable text, maximum length, send command and
 * unfocus-signal properties, and handles the unfocus signal itself. Whenever UnfocusObservable is
 * assigned an observable, the control subscribes to it and unfocuses the field on the main thread
 * for every value it emits. Text binds two-way by default; the other properties bind one-way.
 */
using Microsoft.Maui.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ChatInputTextBox
{
    /// <summary>
    /// Two-way by default, so text typed into the control flows back to the bound source without an
    /// explicit binding mode.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(ChatInputTextBox),
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty UnfocusObservableProperty =
        BindableProperty.Create(nameof(UnfocusObservable), typeof(IObservable<Unit>), typeof(ChatInputTextBox),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnUnfocusObservablePropertyChanged);

    /// <summary>
    /// The largest int is the default, so unless MaxLength is set the length limit is never reached
    /// in practice.
    /// </summary>
    private const int DefaultMaxLenght = int.MaxValue;
    public static readonly BindableProperty MaxLengthProperty =
        BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(ChatInputTextBox), DefaultMaxLenght,
            defaultBindingMode: BindingMode.OneWay);

    public static readonly BindableProperty SendCommandProperty =
        BindableProperty.Create(nameof(SendCommand), typeof(ICommand), typeof(ChatInputTextBox),
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Holds the single active unfocus subscription, so it can be disposed when the observable is
    /// replaced.
    /// </summary>
    private IDisposable? _unfocusSubscription;

    public ChatInputTextBox()
    {
        InitializeComponent();
    }

    private static void OnUnfocusObservablePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        if (bindable is not ChatInputTextBox chatInputTextBox)
        {
            return;
        }

        // A null or non-matching new value returns here, so any previous subscription stays
        // active.
        if (newValue is not IObservable<Unit> unfocusObservable)
        {
            return;
        }

        // Disposing first ensures only the newest observable can unfocus the field.
        chatInputTextBox._unfocusSubscription?.Dispose();
        // ObserveOn moves each emission onto the UI thread before Unfocus touches the view, since
        // the source may emit from any thread.
        chatInputTextBox._unfocusSubscription = unfocusObservable
           .ObserveOn(RxApp.MainThreadScheduler)
           .Do(_ => chatInputTextBox.chatInputTextField.Unfocus())
           .Subscribe();
    }

    public string Text
    {
        get => (string) GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public IObservable<Unit> UnfocusObservable
    {
        get => (IObservable<Unit>) GetValue(UnfocusObservableProperty);
        set => SetValue(UnfocusObservableProperty, value);
    }

    public int MaxLength
    {
        get => (int) GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }

    public ICommand SendCommand
    {
        get => (ICommand) GetValue(SendCommandProperty);
        set => SetValue(SendCommandProperty, value);
    }
}
