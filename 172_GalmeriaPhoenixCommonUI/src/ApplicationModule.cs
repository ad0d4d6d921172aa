using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// A module that also shows and closes views in the regions through the view controller; a view is shown in the
/// region its view factory names.
/// </summary>
public abstract class ApplicationModule : Module
{
	protected ApplicationModule(IModuleSupport moduleSupport) : base(moduleSupport)
	{
	}

	private IViewController ViewController => ModuleSupport.ViewController.Value;

	/// <summary>
	/// Subscribes <paramref name="action"/> to the events that pass <paramref name="filter"/>.
	/// </summary>
	protected void SubscribeToEvent<TEvent>(Action<TEvent> action, EventThread threadOption, Func<TEvent, bool> filter) where TEvent : PhoenixEvent<TEvent>, new()
	{
		SubscribeToEvent<TEvent>(e =>
		{
			if (filter(e))
			{
				action(e);
			}
		}, threadOption);
	}

	protected void NavigateInRegion<TState>(string regionName, string viewName, TState state = default)
	{
		ViewController.ActivateView(viewName, null, state);
	}

	/// <summary>
	/// The names of the views active in the region.
	/// </summary>
	protected List<string> GetActiveViewsInRegion(string regionName)
	{
		var viewName = ViewController.GetViewInRegion(regionName);
		return viewName == null ? new List<string>() : new List<string> { viewName };
	}

	protected void Deactivate(string viewName)
	{
		ViewController.CloseView(viewName);
	}

	protected void Deactivate(string viewName, string regionName)
	{
		ViewController.CloseView(viewName);
	}

	protected void CloseDialog(string dialogViewName)
	{
		ViewController.CloseView(dialogViewName);
	}
}
