using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;

namespace Syrora.SoundStudio.UI.Controls
{
    [GeneratedCode("SoundStudio.AdaptiveLayoutManager", "1.0")]
    public sealed class AdaptiveLayout : DependencyObject
    {
        public event EventHandler<EventArgs<AdaptiveLayoutSize>> SizeChanged;

        private FrameworkElement element;

        private double smallFrom;
        private double mediumFrom;
        private double normalFrom;
        private double largeFrom;

        public static readonly DependencyProperty SmallFromProperty =
            DependencyProperty.Register(
                "SmallFrom", typeof(double), typeof(AdaptiveLayout),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MediumFromProperty =
            DependencyProperty.Register(
                "MediumFrom", typeof(double), typeof(AdaptiveLayout),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty NormalFromProperty =
            DependencyProperty.Register(
                "NormalFrom", typeof(double), typeof(AdaptiveLayout),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty LargeFromProperty =
            DependencyProperty.Register(
                "LargeFrom", typeof(double), typeof(AdaptiveLayout),
                new PropertyMetadata(double.NaN));

        private void CopyFromDependencyProperties()
        {
            this.smallFrom = this.SmallFrom;
            this.mediumFrom = this.MediumFrom;
            this.normalFrom = this.NormalFrom;
            this.largeFrom = this.LargeFrom;
        }

        private void OnElementLoaded(object sender, RoutedEventArgs args)
        {
            if (null == this.element)
            {
                FrameworkElement fe = (FrameworkElement) sender;
                this.Attach(fe);
            }
        }

        private void OnElementUnloaded(object sender, RoutedEventArgs args)
        {
            this.Detach(this.element);
        }

        internal void Attach(FrameworkElement e)
        {
            if (this.element != null)
            {
                throw new Exception();
            }

            this.element = e;

            this.element.Loaded += this.OnElementLoaded;
            this.element.Unloaded -= this.OnElementUnloaded;
            this.element.SizeChanged -= this.OnElementSizeChanged;

            this.element.Unloaded += this.OnElementUnloaded;
            this.element.SizeChanged += this.OnElementSizeChanged;

            this.CopyFromDependencyProperties();

            this.UpdateSizeForElement(this.element.ActualWidth);
        }

        internal void Detach(FrameworkElement e)
        {
            if (null == e)
            {
                throw new Exception();
            }

            if (this.element != e)
            {
                throw new Exception();
            }

            this.element.Unloaded -= this.OnElementUnloaded;
            this.element.SizeChanged -= this.OnElementSizeChanged;
            this.element = null;
        }

        private void OnElementSizeChanged(object sender, SizeChangedEventArgs args)
        {
            if (!args.WidthChanged)
            {
                return;
            }

            double newWidth = args.NewSize.Width;
            this.UpdateSizeForElement(newWidth);
        }

        private void UpdateSizeForElement(double newWidth)
        {
            if (double.IsInfinity(newWidth) || double.IsNaN(newWidth))
            {
                return;
            }

            AdaptiveLayoutSize size;
            if (!double.IsNaN(this.largeFrom) && newWidth > this.largeFrom)
            {
                size = AdaptiveLayoutSize.Large;
            }
            else if (!double.IsNaN(this.normalFrom) && newWidth > this.normalFrom)
            {
                size = AdaptiveLayoutSize.Normal;
            }
            else if (!double.IsNaN(this.mediumFrom) && newWidth > this.mediumFrom)
            {
                size = AdaptiveLayoutSize.Medium;
            }
            else if (!double.IsNaN(this.smallFrom) && newWidth > this.smallFrom)
            {
                size = AdaptiveLayoutSize.Small;
            }
            else
            {
                size = AdaptiveLayoutSize.Tiny;
            }

            if (AdaptiveLayoutManager.GetSize(this.element) != size)
            {
                this.UpdateSize(size);
                this.SizeChanged?.Invoke(this, new EventArgs<AdaptiveLayoutSize>(size));
            }
        }

        private void UpdateSize(AdaptiveLayoutSize newSize)
        {
            AdaptiveLayoutManager.SetSize(this.element, newSize);

            AdaptiveLayoutManager.SetAtLeastSmall(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize >= AdaptiveLayoutSize.Small);
            AdaptiveLayoutManager.SetMoreThanSmall(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize > AdaptiveLayoutSize.Small);
            AdaptiveLayoutManager.SetAtMostSmall(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize <= AdaptiveLayoutSize.Small);
            AdaptiveLayoutManager.SetLessThanSmall(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize < AdaptiveLayoutSize.Small);

            AdaptiveLayoutManager.SetAtLeastMedium(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize >= AdaptiveLayoutSize.Medium);
            AdaptiveLayoutManager.SetMoreThanMedium(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize > AdaptiveLayoutSize.Medium);
            AdaptiveLayoutManager.SetAtMostMedium(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize <= AdaptiveLayoutSize.Medium);
            AdaptiveLayoutManager.SetLessThanMedium(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize < AdaptiveLayoutSize.Medium);

            AdaptiveLayoutManager.SetAtLeastNormal(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize >= AdaptiveLayoutSize.Normal);
            AdaptiveLayoutManager.SetMoreThanNormal(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize > AdaptiveLayoutSize.Normal);
            AdaptiveLayoutManager.SetAtMostNormal(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize <= AdaptiveLayoutSize.Normal);
            AdaptiveLayoutManager.SetLessThanNormal(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize < AdaptiveLayoutSize.Normal);

            AdaptiveLayoutManager.SetAtLeastLarge(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize >= AdaptiveLayoutSize.Large);
            AdaptiveLayoutManager.SetMoreThanLarge(this.element,
                newSize != AdaptiveLayoutSize.Tiny && newSize > AdaptiveLayoutSize.Large);
            AdaptiveLayoutManager.SetAtMostLarge(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize <= AdaptiveLayoutSize.Large);
            AdaptiveLayoutManager.SetLessThanLarge(this.element,
                newSize == AdaptiveLayoutSize.Tiny || newSize < AdaptiveLayoutSize.Large);
        }

        public double SmallFrom
        {
            get { return (double) this.GetValue(SmallFromProperty); }
            set { this.SetValue(SmallFromProperty, value); }
        }

        public double MediumFrom
        {
            get { return (double) this.GetValue(MediumFromProperty); }
            set { this.SetValue(MediumFromProperty, value); }
        }

        public double NormalFrom
        {
            get { return (double) this.GetValue(NormalFromProperty); }
            set { this.SetValue(NormalFromProperty, value); }
        }

        public double LargeFrom
        {
            get { return (double) this.GetValue(LargeFromProperty); }
            set { this.SetValue(LargeFromProperty, value); }
        }
    }
}
