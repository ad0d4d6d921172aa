/*
 * WPF content control that shows the view for a view model. While the control is activated, each
 * change of its ViewModel contract makes it ask a view locator for a view, using the model and an
 * optional contract name. It then sets the view's ViewModel and DataContext to the model and
 * places the view in Content. Content changes are re-raised as ContentChanged with the old and new
 * content. The paint-area shape and main content presenter are looked up from the template when it
 * is applied.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using ReactiveUI;
using Splat;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Syrora.SoundStudio.UI.Infrastructure
{
    [TemplatePart(Name = "PART_PaintArea", Type = typeof (Shape))]
    [TemplatePart(Name = "PART_MainContent", Type = typeof (ContentPresenter))]
    public class ViewModelPresenter : ContentControl, IViewFor, IActivatable, IEnableLogger
    {
        public event EventHandler<EventArgs<Tuple<object, object>>> ContentChanged;

        private readonly Subject<Unit> updateViewModel = new Subject<Unit>();

        public ViewModelPresenter()
        {
            // Under a unit test runner, no subscription is made, so setting ViewModel never
            // changes Content.
            if (ModeDetector.InUnitTestRunner())
            {
                return;
            }
            var whenViewContractObservableChanged = this
                .WhenAnyValue(x => x.ViewModel);
            // The subscription lives only while the control is activated. Registering it with d
            // disposes it on deactivation, which stops view updates.
            this.WhenActivated(d =>
            {
                d(whenViewContractObservableChanged.Subscribe((viewContext) =>
                {
                    // A null contract, or a contract holding a null model, clears the shown view.
                    if (viewContext?.ViewModel == null)
                    {
                        this.Content = null;
                        return;
                    }

                    var viewModel = viewContext.ViewModel;
                    var contractTerm = viewContext.ViewContract;
                    // A ViewLocator set on this instance takes precedence over the global
                    // ReactiveUI locator.
                    var viewLocator = this.ViewLocator ?? ReactiveUI.ViewLocator.Current;
                    var view = contractTerm == null
                        ? viewLocator.ResolveView(viewModel)
                        : viewLocator.ResolveView(viewModel, contractTerm);

                    // The view gets the model both through IViewFor and as its DataContext, so
                    // plain WPF bindings see the same model.
                    view.ViewModel = viewModel;
                    ((FrameworkElement) view).DataContext = viewModel;

                    this.Content = view;
                }));
            });
        }

        #region ViewModel

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                "ViewModel",
                typeof (ViewModelPresenterContract),
                typeof (ViewModelPresenter),
                new PropertyMetadata(OnViewRelatedPropertyChanged));


        public ViewModelPresenterContract ViewModel
        {
            get { return (ViewModelPresenterContract) GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel?.ViewModel; }
            // Setting the model through IViewFor wraps it in a new contract with no contract name,
            // so the default view for the model is resolved.
            set { ViewModel = new ViewModelPresenterContract(value, null); }
        }

        #endregion


        public IViewLocator ViewLocator { get; set; }


        public Shape PaintArea { get; private set; }


        public ContentPresenter ContentPresenter { get; private set; }


        /// <summary>
        /// Each part is optional. Because the lookups use "as", a missing part or one of the wrong
        /// type leaves its property null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.PaintArea = this.Template.FindName("PART_PaintArea", this) as Shape;
            this.ContentPresenter =
                this.Template.FindName("PART_MainContent", this) as ContentPresenter;
        }

        /// <summary>
        /// ContentChanged is raised before the base handling runs, with a tuple of the old and new
        /// content.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            ContentChanged?.Invoke(this, new EventArgs<Tuple<object, object>>(
                new Tuple<object, object>(oldContent, newContent)));
            base.OnContentChanged(oldContent, newContent);
        }

        private static void OnViewRelatedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            ((ViewModelPresenter) d).updateViewModel.OnNext(Unit.Default);
        }
    }
}
