/*
 * Shows arbitrary content as an adorner over another element by hosting one ContentPresenter as
 * the adorner's only visual child. The VisualCollection created with this adorner as parent,
 * together with the GetVisualChild and VisualChildrenCount overrides, lets WPF render and hit-test
 * the presenter. Measure reports the presenter's desired size, and arrange stretches the presenter
 * over the full final size.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    [DesignTimeVisible(false)]
    public class ContentPresenterAdorner : Adorner
    {
        private readonly VisualCollection visuals;
        private readonly ContentPresenter contentPresenter;

        public ContentPresenterAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            visuals = new VisualCollection(this);
            contentPresenter = new ContentPresenter();
            visuals.Add(contentPresenter);
        }

        /// <summary>
        /// The content goes to the presenter, so a Visual is shown directly while other objects go
        /// through the presenter's templating.
        /// </summary>
        public ContentPresenterAdorner(UIElement adornedElement, Visual content)
            : this(adornedElement)
        {
            Content = content;
        }


        protected override Size MeasureOverride(Size constraint)
        {
            contentPresenter.Measure(constraint);
            return contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            contentPresenter.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return base.ArrangeOverride(finalSize);
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        public object Content
        {
            get { return contentPresenter.Content; }
            set { contentPresenter.Content = value; }
        }
    }
}
