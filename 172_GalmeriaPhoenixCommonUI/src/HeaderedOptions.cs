using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A header over a set of options (the commands or items of its items source), styled by the theme through
    /// its own default style key.
    /// </summary>
    public class HeaderedOptions : HeaderedItemsControl
    {
        static HeaderedOptions()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedOptions), new FrameworkPropertyMetadata(typeof(HeaderedOptions)));
        }
    }
}
