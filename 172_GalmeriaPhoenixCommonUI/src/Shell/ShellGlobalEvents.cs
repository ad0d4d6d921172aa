/*
 * Installs application-wide WPF class handlers that filter keyboard and text input for every
 * TabControl, ListBox and TextBox, including derived types. Tab, Home and End presses are
 * swallowed in the preview phase so these controls do not act on them. The one exception is a
 * TabControl, which lets Tab through when the attached AllowTab value on the key's original source
 * is true. Typed and pasted text is rejected whenever it holds characters that XML cannot
 * represent. Class handlers cannot be removed, so each extra Register call adds another set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    /// <summary>
    /// This class is intended for RegisterClassHandlers that should only be registered once and are not done for a specific object.
    /// </summary>
    public static class ShellGlobalEvents
    {
        public static void Register()
        {
            EventManager.RegisterClassHandler(typeof(TabControl), UIElement.PreviewKeyDownEvent, new RoutedEventHandler(OnTabControlLikePreviewKey));
            EventManager.RegisterClassHandler(typeof(TabControl), UIElement.PreviewKeyUpEvent, new RoutedEventHandler(OnTabControlLikePreviewKey));
            EventManager.RegisterClassHandler(typeof(ListBox), UIElement.PreviewKeyDownEvent, new RoutedEventHandler(OnTabControlLikePreviewKey));
            EventManager.RegisterClassHandler(typeof(ListBox), UIElement.PreviewKeyUpEvent, new RoutedEventHandler(OnTabControlLikePreviewKey));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewTextInputEvent, new RoutedEventHandler(OnTextBoxPreviewTextInputEvent));
            // Pasting is a separate route from PreviewTextInput, so both need a handler to keep
            // invalid characters out.
            EventManager.RegisterClassHandler(typeof(TextBox), DataObject.PastingEvent, new RoutedEventHandler(OnPastingEvent));
        }

        private static void OnPastingEvent(object sender, RoutedEventArgs e)
        {
            if (e is DataObjectPastingEventArgs args)
            {
                // Asks for Unicode text with conversion allowed; a paste with no text form gives
                // null and is let through.
                var pasteText = args.DataObject.GetData(DataFormats.UnicodeText, true) as string;

                if (pasteText != null && !ContainsOnlyXmlChars(pasteText))
                {
                    e.Handled = true;
                    // Cancelling the command stops the paste itself; Handled alone would only stop
                    // further routing.
                    args.CancelCommand();
                }
            }
        }

        private static void OnTextBoxPreviewTextInputEvent(object sender, RoutedEventArgs e)
        {
            if (e is TextCompositionEventArgs args)
            {
                // Marking the event handled drops the typed characters before the TextBox inserts
                // them.
                if (!ContainsOnlyXmlChars(args.Text))
                {
                    e.Handled = true;
                    return;
                }

                // This is a workaround from https://github.com/dotnet/wpf/issues/501
                // to pass a command binding test for particular text box.
                // Fixes issue with disabled Apply button for TextBox composition, e.g. Korean text input.
                if (args.TextComposition is FrameworkTextComposition)
                {
                    var textBox = sender as TextBox;
                    // BeginInvoke defers the requery until the dispatcher has finished processing
                    // the current input.
                    textBox!.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CommandManager.InvalidateRequerySuggested();
                    }));
                }
            }
        }

        private static bool ContainsOnlyXmlChars(string content)
        {
            try
            {
                // Throws XmlException at the first character outside the XML character ranges,
                // which is how this check reports false.
                XmlConvert.VerifyXmlChars(content);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        private static void OnTabControlLikePreviewKey(object sender, RoutedEventArgs e)
        {
            if (e is KeyEventArgs keyEventArgs)
            {
                switch (keyEventArgs.Key)
                {
                    case Key.Tab:
                        // On a ListBox, Tab is always swallowed; on a TabControl it depends on
                        // IsTabIgnored.
                        e.Handled = IsTabIgnored(sender, keyEventArgs);
                        break;
                    case Key.End:
                    case Key.Home:
                        // Both key down and key up are handled, so neither phase reaches the
                        // control.
                        e.Handled = true;
                        break;
                }
            }
        }

        private static bool IsTabIgnored(object sender, KeyEventArgs eKey)
        {
            if (eKey.Key == Key.Tab)
            {
                if (sender is TabControl && eKey.OriginalSource is DependencyObject dependencyObject)
                {
                    // Example: with AllowTab true on the focused element inside a TabControl, this
                    // returns false and Tab keeps its normal behaviour.
                    return !KeyboardExtensions.GetAllowTab(dependencyObject);
                }
            }
            // Every sender that is not a TabControl, and any source that is not a
            // DependencyObject, ends here.
            return true;
        }
    }
}
