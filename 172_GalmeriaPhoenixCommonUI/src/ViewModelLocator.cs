using System;
using System.Reflection;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Finds a view's view model by name: the view model of <c>N.XView</c> is <c>N.XViewModel</c> of the same assembly,
    /// resolved as the view factories resolve theirs (through <see cref="IViewModelResolver"/>).
    /// </summary>
    [Export(typeof(IViewModelLocator), IsSingleton = true)]
    public sealed class ViewModelLocator : IViewModelLocator
    {
        private static readonly MethodInfo ResolveMethod = typeof(IViewModelResolver).GetMethod(nameof(IViewModelResolver.Resolve));

        private readonly Lazy<IViewModelResolver> viewModelResolver;

        [ImportingConstructor]
        public ViewModelLocator(Lazy<IViewModelResolver> viewModelResolver)
        {
            this.viewModelResolver = viewModelResolver;
        }

        public IViewModel GetViewModel(Type viewType)
        {
            var viewModelType = viewType.Assembly.GetType(viewType.FullName + "Model");
            if (viewModelType == null || !typeof(IViewModel).IsAssignableFrom(viewModelType))
            {
                throw new InvalidOperationException($"No view model '{viewType.FullName}Model' for the view '{viewType.FullName}'.");
            }

            return (IViewModel)ResolveMethod.MakeGenericMethod(viewModelType).Invoke(viewModelResolver.Value, null);
        }
    }
}
