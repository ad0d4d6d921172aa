/*
 * Base view model for a view holding several panel views, one of them selected. Initialize loads
 * panels from the subclass's LoadPanels, subscribes to their enabled changes, picks a default
 * panel and sets the title. Selection changes during Initialize or ReinitializePanels publish
 * nothing; Initialize publishes once at the end unless SuppressPanelChangedEventsOnInitialize is
 * true. The selected panel drives the title, which panel view models are active, and the help id.
 * Closing and busy checks combine this model with its panels, and CleanupAfterClosing tears the
 * panels down.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Core;
using Prism;

namespace Galmeria.Phoenix.CommonUI
{
	public abstract class ViewCollectionViewModelBase : PhoenixViewModelBase
	{
		private readonly Lazy<IViewFactoryCatalog> viewFactoryCatalog;
		/// <summary>
		/// Set while Initialize or ReinitializePanels runs, so intermediate selections publish no
		/// events.
		/// </summary>
		private bool isInitializing;
		private bool isReInitializing;

		public IViewFactoryCatalog ViewFactoryCatalog => viewFactoryCatalog.Value;

		public UICollection<PhoenixViewBase> Panels
		{
			get => GetBackingValue<UICollection<PhoenixViewBase>>();
			private set => SetBackingValue(value);
		}

		public PhoenixViewBase SelectedPanel
		{
			get => GetBackingValue<PhoenixViewBase>();
			set
			{
				// Moves the TitleChanged subscription to the new panel, so only the selected
				// panel's title changes update this title.
				if (value != SelectedPanel)
				{
					if (SelectedPanel != null)
					{
						SelectedPanel.TitleChanged -= OnTitleChanged;
					}
					if (value != null)
					{
						value.TitleChanged += OnTitleChanged;
					}
					SetBackingValue(value);

					UpdatePanel();
					PublishSelectionChangedEvents();
				}
			}
		}

		private void PublishSelectionChangedEvents()
		{
			if (!isInitializing && !isReInitializing)
			{
				OnSelectedPanelChanged();
				PublishEvent(new ViewCollectionItemSelectionChangedEvent { ParentViewName = this.ParentViewName, ToolName = this.SelectedPanel?.Name });
			}
		}

		protected virtual bool SuppressPanelChangedEventsOnInitialize => false;
		protected virtual void OnSelectedPanelChanged()
		{
		}

		protected ViewCollectionViewModelBase(Lazy<IViewFactoryCatalog> viewFactoryCatalog, IViewModelSupport viewModelSupport) : base(viewModelSupport)
		{
			this.viewFactoryCatalog = viewFactoryCatalog;
			// Empty keys mean UpdateTitle uses the panel title unformatted, or null when no panel
			// is selected.
			TitleKey = "";
			TitleFormatKey = "";
			Panels = new UICollection<PhoenixViewBase>();
		}

		protected abstract IList<PhoenixViewBase> LoadPanels();

		protected string TitleKey { get; set; }
		protected string TitleFormatKey { get; set; }

		public override void Initialize()
		{
			isInitializing = true;

			base.Initialize();
			
			InitializePanels();

			SelectDefaultPanel();

			UpdateTitle();

			// Cleared before the final publish, which would otherwise be suppressed.
			isInitializing = false;

			if (!SuppressPanelChangedEventsOnInitialize)
			{
				PublishSelectionChangedEvents();
			}
		}

		private void OnTitleChanged(object source, EventArgs args)
		{
			UpdateTitle();
		}

		private void InitializePanels()
		{
			// New panels are appended after any panels still present.
			Panels.AddRange(LoadPanels());

			foreach (var panel in Panels)
			{
				if (panel.ViewModel is IContentAware panelsViewModel)
				{
					panelsViewModel.IsEnabledChanged += OnPanelIsEnabledChanged;
				}
			}
		}

		public override void CleanupAfterClosing()
		{
			base.CleanupAfterClosing();

			UninitializePanels();
		}

		private void UninitializePanels(Func<PhoenixViewBase, bool> filter = null)
		{
			// Copied to an array so the removal after the loop uses the same set.
			var panelsToRemove = filter != null ? Panels.Where(filter).ToArray() : Panels.ToArray();
			foreach (var panel in panelsToRemove)
			{
				if (panel.ViewModel is IContentAware panelsViewModel)
				{
					panelsViewModel.IsEnabledChanged -= OnPanelIsEnabledChanged;
				}

				panel.CleanupAfterClosing();

				panel.ViewModel = null; // break a possible cycle from the view

				// Clearing through the setter unsubscribes TitleChanged and updates status; from
				// CleanupAfterClosing this also publishes a selection change with no tool name.
				if (panel == SelectedPanel)
				{
					SelectedPanel = null;
				}
			}
			Panels.RemoveRange(panelsToRemove);
		}

		protected void ReinitializePanels(Func<PhoenixViewBase, bool> filter = null)
		{
			// Keeps the selection changes made below from publishing.
			isReInitializing = true;
			// Remember which panel was selected so that, if still there, we switch back to that.
			var previouslySelectedPanelName = SelectedPanel?.Name;

			UninitializePanels(filter);

			InitializePanels();

			// A selected panel that the filter kept stays selected.
			if (SelectedPanel == null)
			{
				// Try to switch back to the tool that was selected previously
				SelectedPanel = Panels.FirstOrDefault(panel => panel.Name == previouslySelectedPanelName);

				// Deselect the previously selected tool again if it is disabled
				if (SelectedPanel?.ViewModel is IContentAware panelsViewModel)
				{
					if (!panelsViewModel.IsEnabled)
					{
						SelectedPanel = null;
					}
				}
			}

			if (SelectedPanel == null)
			{
				// Cleared first so that selecting the default panel publishes the change.
				isReInitializing = false;
				SelectDefaultPanel();
			}
			UpdateTitle();
			isReInitializing = false;
		}

		public override bool ConfirmClosing(string[] statesToEnter)
		{
			// Panels are asked before this model; All stops at the first panel that refuses.
			return PanelsCanClose(statesToEnter) && base.ConfirmClosing(statesToEnter);
		}

		public override bool ConfirmClosing()
		{
			// This model is checked first, then each panel whose view model is a
			// PhoenixViewModelBase; the first refusal ends the loop.
			if (!base.ConfirmClosing())
			{
				return false;
			}
			
			foreach (var panel in Panels)
			{
				if (panel.ViewModel != null)
				{
					if (panel.ViewModel is PhoenixViewModelBase panelViewModel && !panelViewModel.ConfirmClosing())
					{
						return false;
					}
				}
			}

			return true;
		}

		public override bool IsBusy()
		{
			// Only panel view models implementing IClosingAware can report busy.
			return base.IsBusy() || Panels.Any(panel => panel.ViewModel is IClosingAware panelsViewModel && panelsViewModel.IsBusy());
		}

		public override string HelpId => (SelectedPanel?.ViewModel as IHelpIdProvider)?.HelpId;

		/// <summary>
		/// Example: a type named ToolsViewModel gives SelectViewInToolsView.
		/// </summary>
		protected virtual string SelectViewCommandId => "SelectViewIn" + GetType().Name.Replace("ViewModel", "View");

		protected override void RegisterCommands()
		{
			// Always executable; its parameter is the panel name passed to SelectView.
			RegisterCommand(new PhoenixCommand(SelectView, o => true) { Id = SelectViewCommandId });
			base.RegisterCommands();
		}

		protected virtual void OnPanelIsEnabledChanged(object panelsViewModel, EventArgs e)
		{
			// Only the selected panel matters; a view model without IContentAware counts as
			// enabled.
			if (SelectedPanel != null && panelsViewModel == SelectedPanel.ViewModel)
			{
				var shallBeActive = (panelsViewModel as IContentAware)?.IsEnabled ?? true;
				if (panelsViewModel is IActiveAware panelsActiveAware)
				{
					if (panelsActiveAware.IsActive != shallBeActive)
					{
						panelsActiveAware.IsActive = shallBeActive;
					}
				}
				if (!shallBeActive)
				{
					// A disabled selected panel gives way to the default choice.
					SelectDefaultPanel();
				}
			}
		}

		protected virtual void SelectDefaultPanel()
		{
			if (!Panels.Any())
			{
				return;
			}

			foreach (var panel in Panels)
			{
				// Panels without IContentAware count as showable. Example: for panels [A disabled,
				// B without IContentAware], B is selected.
				if (!(panel.ViewModel is IContentAware panelViewModel) || (panelViewModel.HasContentToShow && panelViewModel.IsEnabled))
				{
					SelectedPanel = panel;
					return;
				}
			}

			// If none of the panels have content to show, select first now
			SelectedPanel = Panels[0];
		}

		[LanguageChangeAware]
		protected void UpdateTitle()
		{
			if (SelectedPanel == null)
			{
				// With no panel selected, the plain title key is used, or null if it is empty.
				Title = !string.IsNullOrEmpty(TitleKey) ? GetLocalizedString(TitleKey) : null;
				return;
			}

			var stringFormat = !string.IsNullOrEmpty(TitleFormatKey) ? GetLocalizedString(TitleFormatKey) : null;
			// Example: format "Tools: {0}" with panel title "Audio" gives "Tools: Audio".
			Title = (stringFormat != null ? string.Format(CultureInfo.CurrentCulture, stringFormat, SelectedPanel.Title) : SelectedPanel.Title);
		}

		protected void UpdatePanel()
		{
			UpdateTitle();
			UpdatePanelsStatus();
		}
		
		protected IList<PhoenixViewBase> LoadPanelsByName(IEnumerable<string> desiredViewNames, IDictionary<string, object> initStateMap = null)
		{
			var panels = new List<PhoenixViewBase>();
			foreach (var viewName in desiredViewNames)
			{
				// Names with no factory in the catalog are skipped silently.
				var viewFactory = viewFactoryCatalog.Value.GetOrNull(viewName);
				if (viewFactory != null)
				{
					object viewState = null;
					// viewState stays null when there is no map or no entry for this name.
					initStateMap?.TryGetValue(viewName, out viewState);

					var view = viewFactory.Constructor(viewName, viewState, null);
					// A view whose content-aware model has nothing to show is cleaned up and not
					// added.
					if (!(view.ViewModel is IContentAware viewModel) || viewModel.HasContentToShow)
					{
						panels.Add((PhoenixViewBase) view);
					}
					else
					{
						((IClosingAware)view.ViewModel).CleanupAfterClosing();
					}
				}
			}
			return panels;
		}

		protected void SelectPanelByName(string panelViewName)
		{
			// Single throws when no panel, or more than one panel, has that name.
			SelectedPanel = Panels.Single(p => p.Name == panelViewName);
		}

		protected void SelectView(object name)
		{
			var panelName = name as string;
			if (string.IsNullOrEmpty(panelName))
			{
				// Null, empty or non-string arguments throw.
				throw new ArgumentException("Invalid name of the view", "name");
			}
			SelectPanelByName(panelName);
		}

		protected virtual void UpdatePanelsStatus()
		{
			Panels.ForEach(panel =>
			{
				// Disabled panels keep their active state unchanged.
				if (panel.IsEnabled && panel.ViewModel is IActiveAware activeAwareModel)
				{
					activeAwareModel.IsActive = panel == SelectedPanel;
				}
			});
		}

		private bool PanelsCanClose(string[] statesToEnter)
		{
			// Panel view models that are not IClosingAware never block closing.
			return Panels.All(panel => !(panel.ViewModel is IClosingAware panelsViewModel) || panelsViewModel.CanClose(statesToEnter));
		}
	}
}
