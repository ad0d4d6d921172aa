/*
 * Exposes the current layout resource info, and has an Initialize method.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IUiLayoutManager
    {
        UiResourceInfo CurrentLayout { get; }

        void Initialize();
    }
}
