namespace Galmeria.Phoenix.CommonUI.Shell
{
    /// <summary>
    /// Published by the shell when its window has loaded.
    /// </summary>
    public class ShellLoadedEvent : PhoenixEvent<ShellLoadedEvent>
    {
    }

    /// <summary>
    /// Published by the shell when its window has moved (possibly to another monitor).
    /// </summary>
    public class ShellLocationChangedEvent : PhoenixEvent<ShellLocationChangedEvent>
    {
    }
}

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Published when the UI layout (the resource set chosen for the screen size) changes: the ids of the previous
    /// and the current layout.
    /// </summary>
    public class UiLayoutChangedEvent : PhoenixEvent<UiLayoutChangedEvent>
    {
        public string PreviousLayout { get; set; }

        public string CurrentLayout { get; set; }
    }
}
