/*
 * Exposes a pair command and paragraph text as bindable properties, and each change callback
 * copies the new value onto a child element declared in the view's XAML.
 */
using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PairYourHearingAidsView : OneAppVerticalLayout
{
    [BindableProperty(typeof(ICommand), OnPropertyChanged = nameof(OnPairCommandPropertyChanged))]
    public static readonly BindableProperty PairCommandProperty;

    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnParagraphTextPropertyChanged))]
    public static readonly BindableProperty ParagraphTextProperty;

    public PairYourHearingAidsView()
    {
        InitializeComponent();
    }

    static void OnPairCommandPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        // A null or non-command value fails the pattern match, so the button keeps whatever
        // command it had before.
        if (bindable is PairYourHearingAidsView view && newValue is ICommand command)
            view.pairButton.Command = command;
    }

    static void OnParagraphTextPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        // As with the command, setting null leaves the paragraph showing its previous text.
        if (bindable is PairYourHearingAidsView view && newValue is string text)
            view.paragraph.Text = text;
    }
}
