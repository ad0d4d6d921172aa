using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Tells when the children of a panel change (added, removed or reordered), which a panel does not report by
    /// itself: the panel's extension (<see cref="GetItemsChanged"/>) compares the children after each layout pass
    /// and raises <see cref="ItemsChanged"/> and <see cref="ItemsCollectionChanged"/> with the panel as sender.
    /// </summary>
    public class PanelItemsChangedExtension
    {
        private static readonly DependencyProperty ItemsChangedProperty =
            DependencyProperty.RegisterAttached("ItemsChanged", typeof(PanelItemsChangedExtension), typeof(PanelItemsChangedExtension), new PropertyMetadata(null));

        private readonly Panel panel;
        private List<UIElement> knownChildren;

        private PanelItemsChangedExtension(Panel panel)
        {
            this.panel = panel;
            knownChildren = panel.Children.Cast<UIElement>().ToList();
            panel.LayoutUpdated += OnLayoutUpdated;
        }

        public event EventHandler ItemsChanged;

        public event EventHandler ItemsCollectionChanged;

        /// <summary>
        /// The extension of <paramref name="panel"/>, made on first use.
        /// </summary>
        public static PanelItemsChangedExtension GetItemsChanged(Panel panel)
        {
            if (panel.GetValue(ItemsChangedProperty) is not PanelItemsChangedExtension extension)
            {
                extension = new PanelItemsChangedExtension(panel);
                panel.SetValue(ItemsChangedProperty, extension);
            }

            return extension;
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            var children = panel.Children.Cast<UIElement>().ToList();
            if (children.SequenceEqual(knownChildren))
            {
                return;
            }

            knownChildren = children;
            ItemsChanged?.Invoke(panel, EventArgs.Empty);
            ItemsCollectionChanged?.Invoke(panel, EventArgs.Empty);
        }
    }
}
