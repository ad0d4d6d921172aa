/*
 * Works out the two package roots and hands out one lazily created repository built from them.
 * Core data is read from the folder of the executing assembly. User data goes in a SoundStudio
 * folder under the machine-wide common application data folder. The first read of
 * UnifiedDataRepository creates the repository through the factory, and later reads return that
 * same instance.
 */
using System;
using System.IO;
using System.Reflection;
using Syrora.SoundStudio.Data.Repositories;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Storage
{
	[Component(
		 Ownership = Ownership.Internal,
		 RegisteredAs = new[] { typeof(IDataStorage) }
	 )]
	internal sealed class DataStorage : IDataStorage
	{
		private const string AppFolderName = "SoundStudio";

		private readonly UnifiedDataRepository.Factory repositoryFactory;

		private readonly string corePath;
		private readonly string userPath;

		public DataStorage(UnifiedDataRepository.Factory repositoryFactory)
		{
			this.repositoryFactory = repositoryFactory;

			string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// Path.GetDirectoryName returns null when given a root path.
			if (exePath == null)
			{
				throw new DirectoryNotFoundException("Can't find the executable directory");
			}

			corePath = exePath;

			userPath =
				Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					AppFolderName
				);
		}

		private IUnifiedDataRepository unifiedDataRepository;
		public IUnifiedDataRepository UnifiedDataRepository
		{
			get { return this.unifiedDataRepository ?? (this.unifiedDataRepository = repositoryFactory(corePath, userPath)); }
		}
	}
}
