using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Shows the confirmations the confirmation service builds: each one is requested as a notification
	/// (NotificationRequestedEvent) in the host its view factory names, modal or not, which the notification request
	/// dispatcher shows in a window. A confirmation counts as open until its window has closed or its view model is closed.
	/// </summary>
	[Export(typeof(IConfirmationController), IsSingleton = true)]
	public sealed class ConfirmationController : IConfirmationController, ILoggable
	{
		/// <summary>
		/// The window confirmations are shown in when their view factory names no host window of its own (the confirmation
		/// views register a dialog region only): the application's dialog host window (an IPhoenixWindow export).
		/// </summary>
		private const string DefaultHost = "DialogHost";

		private readonly object sync = new object();
		private readonly IEventAggregator eventAggregator;

		/// <summary>The confirmations requested and not closed yet.</summary>
		private readonly List<IView> openConfirmations = new List<IView>();

		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public ConfirmationController(IEventAggregator eventAggregator, [Instance(IsOptional = true)] ILogging<ConfirmationController> logging = null)
		{
			this.eventAggregator = eventAggregator;
			Logging = logging;
		}

		public void ActivateConfirmation(IView view, string host, bool isModal)
		{
			lock (sync)
			{
				openConfirmations.Add(view);
			}

			if (view.ViewModel != null)
			{
				view.ViewModel.Closed += (sender, args) => Remove(view);
			}

			host ??= DefaultHost;
			this.Log().Debug($"Confirmation {view.Name} requested in {host}, modal: {isModal}");
			eventAggregator.Publish(new NotificationRequestedEvent { NotificationView = view, HostName = host, IsModal = isModal, Callback = () => Remove(view) });
		}

		public void CloseConfirmations(params Guid[] tokens)
		{
			var names = tokens.Select(token => token.ToString()).ToList();
			// Without tokens every open confirmation closes; with tokens those whose view model took one of them as name.
			Close(view => names.Count == 0 || (view.ViewModel is IDesiredViewName desired && names.Contains(desired.DesiredViewName)));
		}

		/// <summary>
		/// Closes the open confirmations of the given name (the view controller's CloseView of that name).
		/// </summary>
		internal void CloseConfirmation(string confirmationName)
		{
			Close(view => view.Name == confirmationName);
		}

		private void Close(Func<IView, bool> match)
		{
			List<IView> toClose;
			lock (sync)
			{
				toClose = openConfirmations.Where(match).ToList();
			}

			foreach (var view in toClose)
			{
				view.ViewModel?.TryClose();
				Remove(view);
			}
		}

		public bool CanShowConfirmation(string confirmationName)
		{
			lock (sync)
			{
				// One confirmation of a name at a time: another one of that name is not shown while one is open.
				return openConfirmations.All(view => view.Name != confirmationName);
			}
		}

		private void Remove(IView view)
		{
			lock (sync)
			{
				openConfirmations.Remove(view);
			}
		}
	}
}
