using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// A named view's constructor together with the region the view is shown in.
/// </summary>
public class ViewFactory : IViewFactory
{
	public ViewFactory(ViewFactoryConstructor constructor, string regionId)
	{
		Constructor = constructor;
		RegionId = regionId;
	}

	public ViewFactoryConstructor Constructor { get; }

	public string RegionId { get; }

	public string HostViewName { get; set; }
}
