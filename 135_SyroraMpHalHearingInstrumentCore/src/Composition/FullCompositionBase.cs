/*
 * Builds a service collection lazily and fills it once. The first read of ServiceCollection
 * creates it and runs RegisterComposition. Compose then runs Populate on that same collection, and
 * repeated calls do nothing.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.MpHal.HearingInstrumentCore.Composition
{
	/// <summary>
	/// Base implementation of a composition root for the application
	/// </summary>
	public abstract class FullCompositionBase
	{
		protected bool composed;
		protected IServiceCollection internalServiceCollection;

		public IServiceCollection ServiceCollection
		{
			get
			{
				// Registration runs on the first read only; later reads return the same collection
				// without registering again.
				if (internalServiceCollection == null)
				{
					internalServiceCollection = new ServiceCollection();
					RegisterComposition(internalServiceCollection);
				}

				return internalServiceCollection;
			}
		}

		public void Compose()
		{
			if(composed)
			{
				return;
			}

			// Reading the property here runs RegisterComposition first if the collection was not
			// built yet.
			Populate(ServiceCollection);
			// The flag is set only after Populate returns, so if Populate throws, the next Compose
			// runs it again.
			composed = true;
		}

		protected abstract void RegisterComposition(IServiceCollection serviceCollection);
		protected abstract void Populate(IServiceCollection serviceCollection);
	}
}
