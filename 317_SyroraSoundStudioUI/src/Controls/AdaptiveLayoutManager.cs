/*
 * Registers one size attached property and sixteen boolean ones, four per size class, with the
 * static Get/Set pairs that XAML and code use on any DependencyObject. No registration has a
 * change callback or coercion. Writing Size therefore leaves every flag untouched, and the
 * reverse, so whatever sets them must keep them in agreement. Every property inherits: a value set
 * on one element is seen by its descendants until one of them sets its own.
 */
using System.Windows;

namespace Syrora.SoundStudio.UI.Controls
{
    /// <summary>
    /// The attached properties an <see cref="AdaptiveLayout"/> sets on its element: the current size class and the
    /// conditions on it. They are inherited, so any element inside can bind to them.
    /// </summary>
    public static class AdaptiveLayoutManager
    {
        /// <summary>
        /// Defaults to Normal, so an element with no ancestor that sets a size reads Normal, while
        /// every flag there reads its default of false.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.RegisterAttached("Size", typeof(AdaptiveLayoutSize), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(AdaptiveLayoutSize.Normal, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The Small flags, like every group below, have only a default of false and the Inherits
        /// option. No validation callback restricts them, so any combination of true and false can
        /// be stored.
        /// </summary>
        public static readonly DependencyProperty AtLeastSmallProperty =
            DependencyProperty.RegisterAttached("AtLeastSmall", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty MoreThanSmallProperty =
            DependencyProperty.RegisterAttached("MoreThanSmall", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty AtMostSmallProperty =
            DependencyProperty.RegisterAttached("AtMostSmall", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty LessThanSmallProperty =
            DependencyProperty.RegisterAttached("LessThanSmall", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The name string passed to RegisterAttached is what XAML resolves. It must match the
        /// suffix of its Get/Set pair, such as GetAtLeastMedium and SetAtLeastMedium. Renaming one
        /// without the other breaks markup that uses AdaptiveLayoutManager.AtLeastMedium.
        /// </summary>
        public static readonly DependencyProperty AtLeastMediumProperty =
            DependencyProperty.RegisterAttached("AtLeastMedium", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty MoreThanMediumProperty =
            DependencyProperty.RegisterAttached("MoreThanMedium", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty AtMostMediumProperty =
            DependencyProperty.RegisterAttached("AtMostMedium", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty LessThanMediumProperty =
            DependencyProperty.RegisterAttached("LessThanMedium", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// A descendant that sets its own value hides the inherited one for itself and its subtree.
        /// Calling ClearValue on it lets the ancestor's value show through again.
        /// </summary>
        public static readonly DependencyProperty AtLeastNormalProperty =
            DependencyProperty.RegisterAttached("AtLeastNormal", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty MoreThanNormalProperty =
            DependencyProperty.RegisterAttached("MoreThanNormal", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty AtMostNormalProperty =
            DependencyProperty.RegisterAttached("AtMostNormal", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty LessThanNormalProperty =
            DependencyProperty.RegisterAttached("LessThanNormal", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// All registrations run in the static field initializers when the class is first used,
        /// with this class as owner. Two registrations with the same name here would make type
        /// initialization throw.
        /// </summary>
        public static readonly DependencyProperty AtLeastLargeProperty =
            DependencyProperty.RegisterAttached("AtLeastLarge", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty MoreThanLargeProperty =
            DependencyProperty.RegisterAttached("MoreThanLarge", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty AtMostLargeProperty =
            DependencyProperty.RegisterAttached("AtMostLarge", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty LessThanLargeProperty =
            DependencyProperty.RegisterAttached("LessThanLarge", typeof(bool), typeof(AdaptiveLayoutManager),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The XAML parser finds these accessors by their Get/Set name pattern. The getter's cast
        /// succeeds because SetValue rejects values that are not of the registered type. A null
        /// element throws NullReferenceException.
        /// </summary>
        public static AdaptiveLayoutSize GetSize(DependencyObject element) => (AdaptiveLayoutSize)element.GetValue(SizeProperty);

        /// <summary>
        /// Sets a local value on that element, which outranks styles and inherited values there and
        /// flows on to its descendants.
        /// </summary>
        public static void SetSize(DependencyObject element, AdaptiveLayoutSize value) => element.SetValue(SizeProperty, value);

        /// <summary>
        /// Each flag getter returns the element's effective value: its own if set, otherwise the
        /// nearest ancestor's, otherwise false.
        /// </summary>
        public static bool GetAtLeastSmall(DependencyObject element) => (bool)element.GetValue(AtLeastSmallProperty);

        public static void SetAtLeastSmall(DependencyObject element, bool value) => element.SetValue(AtLeastSmallProperty, value);

        public static bool GetMoreThanSmall(DependencyObject element) => (bool)element.GetValue(MoreThanSmallProperty);

        public static void SetMoreThanSmall(DependencyObject element, bool value) => element.SetValue(MoreThanSmallProperty, value);

        public static bool GetAtMostSmall(DependencyObject element) => (bool)element.GetValue(AtMostSmallProperty);

        public static void SetAtMostSmall(DependencyObject element, bool value) => element.SetValue(AtMostSmallProperty, value);

        public static bool GetLessThanSmall(DependencyObject element) => (bool)element.GetValue(LessThanSmallProperty);

        public static void SetLessThanSmall(DependencyObject element, bool value) => element.SetValue(LessThanSmallProperty, value);

        /// <summary>
        /// The Medium pairs work exactly like the Small ones; only the DependencyProperty they read
        /// and write differs.
        /// </summary>
        public static bool GetAtLeastMedium(DependencyObject element) => (bool)element.GetValue(AtLeastMediumProperty);

        public static void SetAtLeastMedium(DependencyObject element, bool value) => element.SetValue(AtLeastMediumProperty, value);

        public static bool GetMoreThanMedium(DependencyObject element) => (bool)element.GetValue(MoreThanMediumProperty);

        public static void SetMoreThanMedium(DependencyObject element, bool value) => element.SetValue(MoreThanMediumProperty, value);

        public static bool GetAtMostMedium(DependencyObject element) => (bool)element.GetValue(AtMostMediumProperty);

        public static void SetAtMostMedium(DependencyObject element, bool value) => element.SetValue(AtMostMediumProperty, value);

        public static bool GetLessThanMedium(DependencyObject element) => (bool)element.GetValue(LessThanMediumProperty);

        public static void SetLessThanMedium(DependencyObject element, bool value) => element.SetValue(LessThanMediumProperty, value);

        /// <summary>
        /// Reading AtLeastNormal where nothing has been set gives false, even though Size reads
        /// Normal at the same element.
        /// </summary>
        public static bool GetAtLeastNormal(DependencyObject element) => (bool)element.GetValue(AtLeastNormalProperty);

        public static void SetAtLeastNormal(DependencyObject element, bool value) => element.SetValue(AtLeastNormalProperty, value);

        public static bool GetMoreThanNormal(DependencyObject element) => (bool)element.GetValue(MoreThanNormalProperty);

        public static void SetMoreThanNormal(DependencyObject element, bool value) => element.SetValue(MoreThanNormalProperty, value);

        public static bool GetAtMostNormal(DependencyObject element) => (bool)element.GetValue(AtMostNormalProperty);

        public static void SetAtMostNormal(DependencyObject element, bool value) => element.SetValue(AtMostNormalProperty, value);

        public static bool GetLessThanNormal(DependencyObject element) => (bool)element.GetValue(LessThanNormalProperty);

        public static void SetLessThanNormal(DependencyObject element, bool value) => element.SetValue(LessThanNormalProperty, value);

        /// <summary>
        /// Nothing here ties AtLeastLarge to AtMostLarge or to any other flag. Each getter returns
        /// only what was stored or inherited for its own property.
        /// </summary>
        public static bool GetAtLeastLarge(DependencyObject element) => (bool)element.GetValue(AtLeastLargeProperty);

        public static void SetAtLeastLarge(DependencyObject element, bool value) => element.SetValue(AtLeastLargeProperty, value);

        public static bool GetMoreThanLarge(DependencyObject element) => (bool)element.GetValue(MoreThanLargeProperty);

        public static void SetMoreThanLarge(DependencyObject element, bool value) => element.SetValue(MoreThanLargeProperty, value);

        public static bool GetAtMostLarge(DependencyObject element) => (bool)element.GetValue(AtMostLargeProperty);

        public static void SetAtMostLarge(DependencyObject element, bool value) => element.SetValue(AtMostLargeProperty, value);

        public static bool GetLessThanLarge(DependencyObject element) => (bool)element.GetValue(LessThanLargeProperty);

        public static void SetLessThanLarge(DependencyObject element, bool value) => element.SetValue(LessThanLargeProperty, value);
    }
}
