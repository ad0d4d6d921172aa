/*
 * Link label passing Unit.Default to every command; the bracketed value can only index Commands.
 */
using System.Reactive;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed class ReactiveCommandExecutingLabel : CommandExecutingLabelBase<Unit>
{
    protected override Unit ConvertCommandParameter(string objectParam)
    {
        return Unit.Default;
    }
}
