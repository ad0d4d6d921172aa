/*
 * Turns [b] and [/b] markers into HTML bold tags, for example [b]Hi[/b] becomes <b>Hi</b>.
 */
using Syrora.OneApp.Lib.UI.Core.Notifications;

namespace Syrora.OneApp.Lib.UI.Notifications;

public sealed class TextConverter : ITextConverter
{
    private const string BoldFormatIdentifier = "b";

    public string ConvertForBoldText(string text) =>
        text.Replace($"[{BoldFormatIdentifier}]", "<b>")
            .Replace($"[/{BoldFormatIdentifier}]", "</b>");
}
