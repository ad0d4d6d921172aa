namespace Galmeria.Phoenix.CommonUI
{
	using System.Collections.ObjectModel;

	/// <summary>
	/// The decorators of a graph (declared in XAML): each is drawn as a content annotation in its layer.
	/// </summary>
	public class DecoratorCollection : ObservableCollection<DecoratorItem>
	{
	}
}
