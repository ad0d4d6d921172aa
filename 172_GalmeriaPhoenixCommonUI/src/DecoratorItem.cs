namespace Galmeria.Phoenix.CommonUI
{
    using System.Windows.Controls;
    using OxyPlot.Annotations;
    using CommonUI.Core;

    /// <summary>
    /// Model for storing a chart decorator with a layer.
    /// </summary>
    public class DecoratorItem : NotifyPropertyChanged
    {
        #region Public Members

        /// <summary>
        /// Control template of the decorator.
        /// </summary>
        public ControlTemplate Template
        {
            // Template rendered for the decorator. It is null until set.
            get { return GetBackingValue<ControlTemplate>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Annotation layer, e.g. <see cref="AnnotationLayer.AboveSeries"/>.
        /// </summary>
        public AnnotationLayer Layer
        {
            // Decides which annotation layer the decorator is drawn in. When unset it keeps the
            // enum's default value.
            get { return GetBackingValue<AnnotationLayer>(); }
            set { SetBackingValue(value); }
        }

        #endregion Public Members
    }
}
