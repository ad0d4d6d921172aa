using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Page break marker
    /// </summary>
    public class PageBreak : Control
    {
    }
}
