using AndroidX.AppCompat.Widget;

using Microsoft.Maui.Handlers;

using Syrora.OneApp.Lib.UI.VisualLayer.Controls.Platforms;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Handlers;

public sealed class ChatTextInputFieldHandler : EditorHandler
{
    protected override void ConnectHandler(AppCompatEditText platformView)
    {
        base.ConnectHandler(platformView);

        // TextView.InputType : It seems that Android sets Multiline if you support a MaxLines value greater than 1,
        // so the multiline text class is set explicitly
        platformView.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine;

        if (VirtualView is ChatInputTextField inputField)
        {
            // MaxLines is applied only when the virtual view is a ChatInputTextField; other
            // editors keep the platform default.
            platformView.SetMaxLines(inputField.MaxLines);
        }

        // The scrolling movement method lets the text scroll inside the box once it holds more
        // than MaxLines lines.
        platformView.MovementMethod = new Android.Text.Method.ScrollingMovementMethod();
    }
}
