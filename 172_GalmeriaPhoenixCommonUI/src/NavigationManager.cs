/*
 * Tracks which named elements are blocked and by which contexts. It publishes a state-changed
 * event only for elements whose blocked status flips. Example: blocking A in X, then in Y,
 * publishes once; releasing X publishes nothing; releasing Y removes A and publishes IsBlocked
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
	[Export(typeof(INavigationManager), IsSingleton = true)]
	public class NavigationManager : INavigationManager
	{
		private readonly Lazy<IEventAggregator> eventAggregator;
		/// <summary>
		/// Maps an element name to the contexts holding it; an entry is removed once its list
		/// empties, so a present key means blocked.
		/// </summary>
		private readonly Dictionary<string, List<string>> blockedElements = new Dictionary<string, List<string>>();

		[ImportingConstructor]
		public NavigationManager(Lazy<IEventAggregator> eventAggregator)
		{
			this.eventAggregator = eventAggregator;
		}

		public void BlockElements(IEnumerable<string> elementNames, string context)
		{
			var ids = new List<string>();
			foreach (var name in elementNames)
			{
				List<string> contexts;
				// Only names seen for the first time are reported, since only they become newly
				// blocked.
				if (!blockedElements.TryGetValue(name, out contexts))
				{
					contexts = new List<string>();
					blockedElements[name] = contexts;
					ids.Add(name);
				}
				// Duplicate contexts are not added, so one release per context frees it.
				if (!contexts.Contains(context))
				{
					contexts.Add(context);
				}
			}
			if (ids.Any())
			{
				eventAggregator.Value.Publish(
					new NavigationManagerStateChangedEvent
					{
						ElementNames = ids.ToArray(),
						IsBlocked = true
					});
			}

		}

		public void ReleaseElements(IEnumerable<string> elementNames, string context)
		{
			var ids = new List<string>();
			foreach (var name in elementNames)
			{
				List<string> contexts;
				// Unknown names, or contexts that are not holding the element, are ignored
				// silently.
				if (blockedElements.TryGetValue(name, out contexts))
				{
					if (contexts.Contains(context))
					{
						contexts.Remove(context);
						if (!contexts.Any())
						{
							blockedElements.Remove(name);
							ids.Add(name);
						}
					}
				}
			}
			if (ids.Any())
			{
				eventAggregator.Value.Publish(
					new NavigationManagerStateChangedEvent
					{
						ElementNames = ids.ToArray(),
						IsBlocked = false
					});
			}
		}

		public bool IsElementBlocked(string elementName)
		{
			return blockedElements.ContainsKey(elementName);
		}

		public bool IsElementBlocked(string elementName, string context)
		{
			return blockedElements.ContainsKey(elementName) && blockedElements[elementName].Contains(context);
		}
	}
}
