namespace Syrora.SoundStudio.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Defines a button for the <see cref="SplitView"/> menu.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class SplitViewMenuButton : Button
    {
        /// <summary>
        /// Identifies the <see cref="Icon" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(IconElement), typeof(SplitViewMenuButton), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CompactItemWidth" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CompactItemWidthProperty =
            DependencyProperty.Register("CompactItemWidth", typeof(double), typeof(SplitViewMenuButton), new PropertyMetadata(48.0));

        /// <summary>
        /// Identifies the <see cref="CompactItemHeight" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CompactItemHeightProperty =
            DependencyProperty.Register("CompactItemHeight", typeof(double), typeof(SplitViewMenuButton), new PropertyMetadata(48.0));

        /// <summary>
        /// Identifies the <see cref="IsExpanded" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(SplitViewMenuButton), new PropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitViewMenuButton"/> class.
        /// </summary>
        public SplitViewMenuButton()
        {
            // Tells WPF to look up the theme style keyed to this type instead of the plain Button
            // style.
            DefaultStyleKey = typeof(SplitViewMenuButton);
        }

        /// <summary>
        /// Gets or sets the item icon.
        /// </summary>
        /// <value>
        /// The item icon.
        /// </value>
        public IconElement Icon
        {
            get { return (IconElement)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width for a split view pane item in compact mode.
        /// </summary>
        /// <value>
        /// The width for a split view pane item in compact mode.
        /// </value>
        public double CompactItemWidth
        {
            get { return (double)GetValue(CompactItemWidthProperty); }
            set { SetValue(CompactItemWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height for a split view pane item in compact mode.
        /// </summary>
        /// <value>
        /// The height for a split view pane item in compact mode.
        /// </value>
        public double CompactItemHeight
        {
            get { return (double)GetValue(CompactItemHeightProperty); }
            set { SetValue(CompactItemHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SplitViewMenuButton"/> is expanded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if expanded; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Determines whether the pane is in an expanded or compact state.
        /// </remarks>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
    }
}
