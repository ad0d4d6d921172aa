using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The element of one row or column header of a <see cref="HeaderedMatrix"/>, showing a
    /// <see cref="HeaderViewModel"/>'s value; <see cref="Items"/> are the cells of its row or column, in order.
    /// </summary>
    public class HeaderItem : ContentControl
    {
        public HeaderItem(HeaderViewModel header)
        {
            Header = header;
            DataContext = header;
            if (header != null)
            {
                SetBinding(ContentProperty, new Binding(nameof(HeaderViewModel.Value)));
            }
        }

        public HeaderViewModel Header { get; }

        public bool IsExpandable => Header != null && Header.IsExpandable;

        public bool IsExpanded
        {
            get => Header != null && Header.IsExpanded;
            set
            {
                if (Header != null)
                {
                    Header.IsExpanded = value;
                }
            }
        }

        public UICollection<HeaderViewModel> SubHeaders => Header?.SubHeaders;

        public IList<CellItem> Items { get; } = new List<CellItem>();
    }
}
