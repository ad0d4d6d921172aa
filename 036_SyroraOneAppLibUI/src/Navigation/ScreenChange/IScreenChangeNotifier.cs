/*
 * Reports that the visible screen changed, identified by its type.
 */
using System;

namespace Syrora.OneApp.Lib.UI.Navigation.ScreenChange;

public interface IScreenChangeNotifier
{
    void NotifyScreenChange(Type screenType);
}
