using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The content of a button, drawn by its theme style (found through its own default style key); the bulleted
    /// and brand variants add their brushes and templates.
    /// </summary>
    public class ButtonContentControl : ContentControl
    {
        static ButtonContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonContentControl), new FrameworkPropertyMetadata(typeof(ButtonContentControl)));
        }
    }
}
