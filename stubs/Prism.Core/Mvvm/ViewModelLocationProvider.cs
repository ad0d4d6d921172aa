// Stand-in for Prism (Prism.Mvvm.ViewModelLocationProvider, in Prism.Core): only the members the project calls.
using System;

namespace Prism.Mvvm
{
    /// <summary>
    /// Finds a view's view model by convention and creates it: the view model of <c>N.Views.XView</c> is
    /// <c>N.ViewModels.XViewModel</c> (of <c>N.X</c>: <c>N.XViewModel</c>) in the view's assembly, created by the default
    /// factory (the application sets the container's; without it, the view model's parameterless constructor).
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static Func<Type, object> defaultViewModelFactory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory)
        {
            defaultViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        /// <summary>
        /// Creates the view model of the view and hands both to the callback (which sets the view's data context); a
        /// view without a view model by the convention is left as it is.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallBack)
        {
            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null)
            {
                return;
            }

            setDataContextCallBack(view, defaultViewModelFactory(viewModelType));
        }

        internal static Type GetViewModelType(Type viewType)
        {
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(viewName + suffix);
        }
    }
}
