/*
 * Makes sure only one represcription confirmation dialog is shown at a time. The public
 * AskUserForReprescription builds the button actions and passes a request to the private overload,
 * which acts on shownDialog. With no dialog open it shows this request and then drains the queue.
 * During a call made while a confirmation is open, it queues the request, merges its cases into a
 * queued one, or publishes a refresh event. Handle keeps shownDialog and the closing permission
 * set only for the length of the confirmation call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.Composition;
using ConfirmationRequest = System.ValueTuple<Galmeria.Phoenix.GenieViews.ReprescribeConfirmationConfig, System.Collections.Generic.IDictionary<string, System.Action>>;

namespace Galmeria.Phoenix.GenieViews
{
	[Export(new[] { typeof(ISettingsReprescriber) }, IsSingleton = true)]
	public class SettingsReprescriber : ISettingsReprescriber
	{
		readonly Lazy<IConfirmationService> confirmationService;
		readonly Lazy<IEventAggregator> eventAggregator;
		readonly Lazy<IAllowClosingOneWindowEntertainmentStep> allowClosingOneWindowEntertainmentStep;

		ShownDialog shownDialog;
		readonly Queue<ConfirmationRequest> enqueuedRequests = new Queue<ConfirmationRequest>();

		[ImportingConstructor]
		public SettingsReprescriber(Lazy<IConfirmationService> confirmationService, Lazy<IEventAggregator> eventAggregator, Lazy<IAllowClosingOneWindowEntertainmentStep> allowClosingOneWindowEntertainmentStep)
		{
			this.confirmationService = confirmationService;
			this.eventAggregator = eventAggregator;
			this.allowClosingOneWindowEntertainmentStep = allowClosingOneWindowEntertainmentStep;
		}

		public ReprescribeSettingsConfirmationResult AskUserForReprescription(ReprescribeConfirmationConfig config, Action beforeReprescribe = null, Action beforeKeepSettings = null)
		{
			// Starts as KeepSettings and becomes Represcribe only if the Ok action runs; a request
			// that is queued, merged or turned into an event returns KeepSettings at once.
			var result = ReprescribeSettingsConfirmationResult.KeepSettings;
			var buttons = new Dictionary<string, Action>
			{
				["Ok"] = () =>
				{
					result = ReprescribeSettingsConfirmationResult.Represcribe;
				},
				["Cancel"] = () =>
				{
					result = ReprescribeSettingsConfirmationResult.KeepSettings;
				},
			};

			if (beforeReprescribe != null)
			{
				buttons["BeforeReprescribe"] = beforeReprescribe;
			}

			if (beforeKeepSettings != null)
			{
				buttons["BeforeKeepSettings"] = beforeKeepSettings;
			}

			AskUserForReprescription((config, buttons));

			return result;
		}

		void AskUserForReprescription(ConfirmationRequest setup)
		{
			var config = setup.Item1;

			switch (shownDialog)
			{
				case ShownDialog.None:
					Handle(setup);
					HandleEnqueued();
					break;
				// A non-cancellable request that meets an open non-cancellable dialog is not
				// queued; its cases are sent out in an event instead.
				case ShownDialog.NonCancellable:
					if (config.CanCancel == false)
					{
						this.eventAggregator.Value.Publish(new ReprescribeSettingsRefreshSuggestedEvent
						{
							NewReprescriptionCases = config.Cases
						});
					}
					else
					{
						this.enqueuedRequests.Enqueue(setup);
					}
					break;
				case ShownDialog.Cancellable:
					MergeCasesOrEnqueue(setup);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(setup));
			}
		}

		void Handle(ConfirmationRequest setup)
		{
			var (config, buttons) = setup;

			this.shownDialog = config.CanCancel ? ShownDialog.Cancellable : ShownDialog.NonCancellable;

			// Closing is allowed only while the dialog is open; finally restores it and the dialog
			// state even if the dialog throws.
			this.allowClosingOneWindowEntertainmentStep.Value.AllowClosing();
			try
			{
				this.confirmationService.Value.RequestConfirmation("ReprescribeSettingsView", buttons, config, true);
			}
			finally
			{
				this.allowClosingOneWindowEntertainmentStep.Value.DisallowClosing();
				this.shownDialog = ShownDialog.None;
			}
		}

		void HandleEnqueued()
		{
			// Handle can itself trigger nested calls that enqueue more requests, and the loop
			// keeps running until none remain.
			while (this.enqueuedRequests.Any())
			{
				Handle(this.enqueuedRequests.Dequeue());
			}
		}

		void MergeCasesOrEnqueue(ConfirmationRequest setup)
		{
			// Peek returns the request at the head of the queue, or null is used when the queue is
			// empty.
			var latestEnqueued = this.enqueuedRequests.Any() ? this.enqueuedRequests.Peek().Item1 : null;
			// Merging happens only when both the incoming request and the head request are
			// non-cancellable; in every other case the request is queued as it is.
			if ((latestEnqueued?.CanCancel ?? true) || setup.Item1.CanCancel)
			{
				this.enqueuedRequests.Enqueue(setup);
				return;
			}

			var currentRepres = setup.Item1.Cases.Represcriptions;
			var latestRepres = latestEnqueued.Cases.Represcriptions;
			// The head's cases come first, so the head's entry wins on a duplicate cause: head [A,
			// B] plus incoming [B, C] gives [A, B, C].
			var allRepres = latestRepres
				.Concat(currentRepres)
				.GroupBy(x => x.Cause)
				.Select(x => x.First())
				.ToArray();

			latestEnqueued.Cases.Represcriptions = allRepres;
		}

		enum ShownDialog
		{
			/// <summary>
			/// No dialog is shown.
			/// </summary>
			None,

			/// <summary>
			/// A cancellable dialog was shown.
			/// </summary>
			Cancellable,

			/// <summary>
			/// A non-cancellable dialog was shown.
			/// All parameters of the represcribable dialog has been changed.
			/// It should be recreated with the appropriate values.
			/// </summary>
			NonCancellable
		}
	}
}
