using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Base of the UI modules: registers commands, conditions and view factories in the application's catalogs and
/// subscribes to and publishes events through the application's event aggregator.
/// </summary>
public abstract class Module : IPhoenixModule
{
	protected Module(IModuleSupport moduleSupport)
	{
		ModuleSupport = moduleSupport;
	}

	protected IModuleSupport ModuleSupport { get; }

	protected IUiSynchronizationContext UiSynchronizationContext => ModuleSupport.ProvideUiSynchronizationContext.SynchronizationContext;

	protected IEventAggregator EventAggregator => ModuleSupport.EventAggregator.Value;

	protected IQueryFeatureTogglesConfiguration FeatureTogglesConfiguration => ModuleSupport.FeatureToggle.Value;

	public abstract void Initialize();

	protected bool IsFeatureEnabled(FeatureName featureName)
	{
		return FeatureTogglesConfiguration.IsEnabled(featureName);
	}

	protected virtual void RegisterCommand(IPhoenixCommand command)
	{
		ModuleSupport.CommandCatalog.Value.RegisterCommand(command);
	}

	protected IPhoenixCommand GetCommand(string commandId)
	{
		return ModuleSupport.CommandCatalog.Value.GetCommand(commandId);
	}

	protected void RegisterCondition(string conditionId, Func<object, bool> condition)
	{
		ModuleSupport.ConditionCatalog.Value.RegisterCondition(conditionId, condition);
	}

	protected void SubscribeToEvent<TEvent>(Action<TEvent> action, EventThread threadOption = EventThread.Publisher) where TEvent : PhoenixEvent<TEvent>, new()
	{
		EventAggregator.Subscribe(action, threadOption);
	}

	protected void UnsubscribeFromEvent<TEvent>(Action<TEvent> action) where TEvent : PhoenixEvent<TEvent>, new()
	{
		EventAggregator.Unsubscribe(action);
	}

	protected void PublishEvent<TEvent>(TEvent eventToPublish) where TEvent : PhoenixEvent<TEvent>, new()
	{
		EventAggregator.Publish(eventToPublish);
	}

	/// <summary>Publishes an event that carries a payload of its own type (e.g. a system event's text).</summary>
	protected void PublishEvent<TEvent, TPayload>(TPayload payload) where TEvent : Prism.Events.PubSubEvent<TPayload>, new()
	{
		EventAggregator.Publish<TEvent, TPayload>(payload);
	}

	/// <summary>
	/// Runs <paramref name="action"/> later on the UI thread.
	/// </summary>
	protected void BeginInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
	{
		UiSynchronizationContext.Post(action, priority);
	}

	/// <summary>
	/// Runs <paramref name="action"/> on the UI thread and returns when it has run (NotificationRequestDispatcher calls it).
	/// </summary>
	protected void Invoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
	{
		UiSynchronizationContext.Send(action, priority);
	}

	/// <summary>
	/// Registers the view named <paramref name="viewName"/>: the view model is resolved, set up by
	/// <paramref name="configure"/> and put into a new <typeparamref name="TView"/> shown in <paramref name="regionId"/>.
	/// </summary>
	protected IViewFactory RegisterViewFactory<TView, TViewModel>(string viewName, string regionId = null, Action<TViewModel> configure = null)
		where TView : IView, new()
		where TViewModel : IViewModel
	{
		var factory = new ViewFactory((name, state, locale) =>
		{
			var viewModel = ModuleSupport.ViewModelResolver.Value.Resolve<TViewModel>();
			configure?.Invoke(viewModel);
			return ModuleSupport.ViewCreator.Value.Create<TView>(viewModel, name);
		}, regionId);
		ModuleSupport.ViewFactoryCatalog.Value.Add(viewName, factory);
		return factory;
	}

	/// <summary>
	/// A view factory whose view is shown in a window of its own: <paramref name="hostViewName"/> names the window
	/// (an IPhoenixWindow export) that hosts the region.
	/// </summary>
	protected IViewFactory RegisterViewFactory<TView, TViewModel>(string viewName, string regionId, Action<TViewModel> configure, string hostViewName)
		where TView : IView, new()
		where TViewModel : IViewModel
	{
		var factory = (ViewFactory)RegisterViewFactory<TView, TViewModel>(viewName, regionId, configure);
		factory.HostViewName = hostViewName;
		return factory;
	}

	/// <summary>
	/// The navigation task a view belongs to: the view's name without its "View" ending (the task "BasicFitting" is
	/// shown by "BasicFittingView" and entered by the command "To_BasicFitting"); null for no view.
	/// </summary>
	protected string GetNavigationTaskFromViewName(string viewName)
	{
		const string ViewSuffix = "View";
		return viewName != null && viewName.EndsWith(ViewSuffix, StringComparison.Ordinal) ? viewName.Substring(0, viewName.Length - ViewSuffix.Length) : viewName;
	}

	protected UICondition RegisterUICondition(string conditionId, Func<bool> condition)
	{
		var uiCondition = new UICondition(EventAggregator, conditionId, condition);
		uiCondition.Register(ModuleSupport.ConditionCatalog.Value);
		return uiCondition;
	}

	protected bool EvaluateCondition(string conditionId, object parameter = null)
	{
		return ModuleSupport.ConditionCatalog.Value.IsTrue(conditionId, parameter);
	}

	/// <summary>
	/// Evaluates the condition registered as <paramref name="conditionId"/>; <paramref name="defaultValue"/> when no such
	/// condition is registered.
	/// </summary>
	protected bool EvaluateCondition(string conditionId, object parameter, bool defaultValue)
	{
		return TryEvaluateCondition(conditionId, parameter, out var result) ? result : defaultValue;
	}

	/// <summary>
	/// Evaluates the condition registered as <paramref name="conditionId"/>; false when no such condition is registered.
	/// </summary>
	protected bool TryEvaluateCondition(string conditionId, object parameter, out bool result)
	{
		result = false;
		if (!ModuleSupport.ConditionCatalog.Value.TryGetCondition(conditionId, out var condition))
		{
			return false;
		}

		result = condition(parameter);
		return true;
	}

	/// <summary>
	/// Executes the command registered as <paramref name="commandId"/> when it is registered and can execute; tells whether it ran.
	/// </summary>
	protected bool TryExecuteCommand(string commandId, object parameter = null)
	{
		if (!ModuleSupport.CommandCatalog.Value.TryGetCommand(commandId, out var command) || !command.CanExecute(parameter))
		{
			return false;
		}

		command.Execute(parameter);
		return true;
	}
}
