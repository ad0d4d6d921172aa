using System;
using System.Windows.Input;
using Bindables.Maui;
using CommunityToolkit.Maui.Behaviors;
using Syrora.OneApp.Lib.UI.Core.Validation;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls
{
    /// <summary>
    /// The user form control that provides a validatable string input control.
    /// </summary>
    public sealed partial class OneAppUserForm : VerticalStackLayout
    {
        /// <summary>
        /// Handed to the generated ValidationMode property as its DefaultValueField, so a form that
        /// never sets ValidationMode still gets a mode; the XAML turns that mode into the entry
        /// event name that fires ValidatableString.ValidationCommand.
        /// </summary>
        private static readonly OneAppUserFormValidationMode _validationModeDefault = OneAppUserFormValidationMode
            .Default;

        /// <summary>
        /// Default for the Keyboard property; it is looked up by the field name given in
        /// DefaultValueField, so renaming this field needs the attribute string renamed too.
        /// </summary>
        private static readonly Keyboard _keyboardDefault = Keyboard.Default;
        /// <summary>
        /// default(ReturnType), the enum's zero value, is what ReturnType holds until a page sets
        /// it.
        /// </summary>
        private static readonly ReturnType _returnTypeDefault = default;

        /// <summary>
        /// Provides access to the value and validity of entered string using validation rules defined in ViewModel. Should be provided by view.
        /// IMPORTANT! To ensure proper rendering when binding to <see cref="ValidatableObject{T}"/>, always use the syntax: {Binding ValidatableString.PropertyName}, for example {Binding ValidatableString.Value} and {Binding ValidatableString.IsValid}.
        /// </summary>
        [BindableProperty(typeof(ValidatableObject<string>))]
        public static readonly BindableProperty ValidatableStringProperty;

        /// <summary>
        /// The title of the control.
        /// </summary>
        [BindableProperty(typeof(string))] public static readonly BindableProperty TitleProperty;

        /// <summary>
        /// The hint of the entry.
        /// </summary>
        [BindableProperty(typeof(string))] public static readonly BindableProperty HintProperty;

        /// <summary>
        /// The image source to display in the entry.
        /// </summary>
        [BindableProperty(typeof(ImageSource))] public static readonly BindableProperty IconSourceProperty;

        /// <summary>
        /// The validation mode that determines when the entry should be validated.
        /// </summary>
        [BindableProperty(typeof(OneAppUserFormValidationMode), DefaultValueField = "_validationModeDefault")]
        public static readonly BindableProperty ValidationModeProperty;

        /// <summary>
        /// The keyboard type to determine the layout.
        /// </summary>
        [BindableProperty(typeof(Keyboard), DefaultValueField = "_keyboardDefault")]
        public static readonly BindableProperty KeyboardProperty;

        /// <summary>
        /// The placeholder text to display in the entry.
        /// </summary>
        [BindableProperty(typeof(string))] public static readonly BindableProperty PlaceholderProperty;

        /// <summary>
        /// The type of the return key displayed on the keyboard.
        /// </summary>
        [BindableProperty(typeof(ReturnType), DefaultValueField = "_returnTypeDefault")]
        public static readonly BindableProperty ReturnTypeProperty;

        /// <summary>
        /// Occurs when the text of the underlying entry is changed.
        /// </summary>
        public event EventHandler<TextChangedEventArgs>? TextChanged;

        /// <summary>
        /// Gets whether the Entry is currently focused.
        /// </summary>
        public bool IsEntryFocused => NestedOneAppEntry.IsEntryFocused;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneAppUserForm"/> class.
        /// </summary>
        public OneAppUserForm() => InitializeComponent();

        /// <summary>
        /// Unfocuses the nested Entry.
        /// </summary>
        public void UnfocusEntry() => NestedOneAppEntry.UnfocusEntry();

        /// <summary>
        /// Raised with the nested entry as sender rather than this form, so handlers that inspect
        /// sender see the OneAppEntry. Validation does not go through this event; it is raised for
        /// every edit whatever the ValidationMode.
        /// </summary>
        private void OnEntryTextChanged(object? sender, TextChangedEventArgs e) => TextChanged?.Invoke(sender, e);
    }
}
