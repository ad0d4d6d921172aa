/*
 * Registers a single shared factory for the "Standalone" data provider id. Each Create call builds
 * a new StandaloneDataAccessor with its own typed logger and wraps it in a
 * LockingDataAccessorWrapper before handing it out.
 */
using System;

using Microsoft.Win32;
using System.IO.Compression;
// using Xceed.Compression;

using Galmeria.Office.DataProvider;
// using Galmeria.Office.OfficeUtilities;
using Galmeria.Office.Standalone;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using ALogging = Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Office.StandaloneDataAccessor
{
	[Export(typeof(IDataAccessorFactory), IsSingleton = true)]
	public class StandaloneDataAccessorFactory : IDataAccessorFactory
	{
		[ImportingConstructor]
		public StandaloneDataAccessorFactory(
			Lazy<ALogging.ILogging<StandaloneDataAccessorFactory>> logging
		) {
			this.logging = logging;
		}

		/// <summary>
		/// Lazy, so the logging service is resolved only on the first Create call and not when the
		/// factory is composed.
		/// </summary>
		private readonly Lazy<ALogging.ILogging<StandaloneDataAccessorFactory>> logging;


		#region IDataAccessorFactory Members

		public string DataProviderId { get { return "Standalone"; } }

		public IDataAccessor Create()
		{
			// A new logger is made for each accessor, typed to StandaloneDataAccessor rather than
			// to this factory.
			var logger = this.logging.Value.CreateLogger<StandaloneDataAccessor>();
			return new LockingDataAccessorWrapper(new StandaloneDataAccessor(logger));
		}

		#endregion
	}
}
