using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Creates a view of the given type named <c>viewName</c> with <c>viewModel</c> as its view model.
	/// </summary>
	[Export(typeof(IViewCreator), IsSingleton = true)]
	public sealed class ViewCreator : IViewCreator
	{
		public IView Create<TView>(IViewModel viewModel, string viewName) where TView : IView, new()
		{
			var view = new TView();
			view.Name = viewName;
			view.ViewModel = viewModel;
			return view;
		}
	}
}
