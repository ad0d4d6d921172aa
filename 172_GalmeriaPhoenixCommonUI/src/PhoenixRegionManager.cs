/*
 * Exposes the Prism region manager as one shared IPhoenixRegionManager, forwarding region lookup,
 * existence checks and removal to its region collection.
 */
using System;
using Galmeria.Phoenix.Composition;
using Prism.Regions;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// The application's regions through the Prism region manager the start registers.
	/// </summary>
	[Export(typeof(IPhoenixRegionManager), IsSingleton = true)]
	public sealed class PhoenixRegionManager : IPhoenixRegionManager
	{
		[ImportingConstructor]
		public PhoenixRegionManager(IRegionManager regionManager)
		{
			UnderlyingManager = regionManager;
		}

		public IRegionManager UnderlyingManager { get; }

		public IRegion this[string regionName]
		{
			get
			{
				// Checked first so an unknown name fails with an ArgumentException that names the
				// region, instead of whatever the collection's own indexer does.
				if (!UnderlyingManager.Regions.ContainsRegionWithName(regionName))
				{
					throw new ArgumentException($"The region '{regionName}' does not exist.", nameof(regionName));
				}

				return UnderlyingManager.Regions[regionName];
			}
		}

		public bool ContainsRegionWithName(string regionName)
		{
			return UnderlyingManager.Regions.ContainsRegionWithName(regionName);
		}

		public bool Remove(string regionName)
		{
			return UnderlyingManager.Regions.Remove(regionName);
		}
	}
}
