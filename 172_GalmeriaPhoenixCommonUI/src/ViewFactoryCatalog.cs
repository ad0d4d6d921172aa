using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// The application's view factories by view name, filled by the modules' RegisterViewFactory.
	/// </summary>
	[Export(typeof(IViewFactoryCatalog), IsSingleton = true)]
	public sealed class ViewFactoryCatalog : IViewFactoryCatalog
	{
		private readonly ConcurrentDictionary<string, IViewFactory> factories = new ConcurrentDictionary<string, IViewFactory>();

		public IViewFactory this[string viewName]
		{
			get
			{
				if (!factories.TryGetValue(viewName, out var factory))
				{
					throw new KeyNotFoundException($"No view factory is registered for the view '{viewName}'.");
				}

				return factory;
			}
		}

		public IEnumerable<KeyValuePair<string, IViewFactory>> RegisteredFactories => factories;

		public IViewFactory GetOrNull(string viewName)
		{
			return viewName != null && factories.TryGetValue(viewName, out var factory) ? factory : null;
		}

		public bool TryGetValue(string viewName, out IViewFactory value)
		{
			value = GetOrNull(viewName);
			return value != null;
		}

		/// <summary>
		/// Registers the factory of a view; a view name can be registered once.
		/// </summary>
		public void Add(string viewName, IViewFactory factory)
		{
			if (!factories.TryAdd(viewName, factory))
			{
				throw new ArgumentException($"A view factory is already registered for the view '{viewName}'.", nameof(viewName));
			}
		}
	}
}
