/*
 * Defines two routed UI commands that views can bind to: one for changing application settings and
 * one for displaying help, which the F1 key also invokes.
 */
using System.Windows.Input;

namespace Syrora.SoundStudio.UI
{
    public static class SoundStudioCommands
    {
        public static readonly RoutedUICommand ChangeApplicationSettings = new RoutedUICommand("Change Application Settings", "ChangeApplicationSettings", typeof(SoundStudioCommands));
        public static readonly RoutedUICommand DisplayHelp = new RoutedUICommand("Display Help", "DisplayHelp", typeof(SoundStudioCommands), new InputGestureCollection
        {
            new KeyGesture(Key.F1)
        });
    }
}
