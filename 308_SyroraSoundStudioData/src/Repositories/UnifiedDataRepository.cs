/*
 * Serves core and user content through one repository. Core content lives under corePath, while
 * user content, hcp data and audio data live under userPath. Each part's XML model is deserialized
 * lazily into RepositoryPartData.CachedData the first time a property needs it. It is then wrapped
 * in core and user containers and merged into a unified container. Flush and the Store methods
 * write cached models back to the user files only. Resource streams are resolved by URI to the
 * core or user content folder and wrapped in an XorStream on both read and write. Containers are
 * built in dependency order: tags, then sounds, then backgrounds or scenes, with hcp data after
 * scenes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Syrora.SoundStudio.Data.Adapters.Audio;
using Syrora.SoundStudio.Data.Adapters.Hcp;
using Syrora.SoundStudio.Data.Containers;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Data.Observables.Hcp;
using Syrora.SoundStudio.Data.Resources;
using Syrora.SoundStudio.Data.Utils;
using Syrora.SoundStudio.Helpers;
using Syrora.SoundStudio.Data.Package;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Model.Audio;
using Syrora.SoundStudio.Model.Hcp;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Repositories
{
	[Component]
	internal class UnifiedDataRepository : IUnifiedDataRepository
	{
		/// <summary>
		/// Only a Content part is registered for core. EnsurePartLoaded uses the presence of a kind
		/// here to decide whether core data exists for it.
		/// </summary>
		private readonly Dictionary<PackagePartKind, RepositoryPartData> coreParts;
		/// <summary>
		/// Holds Content, HcpData and AudioData. Flush writes every part in this map and never a
		/// core part.
		/// </summary>
		private readonly Dictionary<PackagePartKind, RepositoryPartData> userParts;

		/// <summary>
		/// Guards only the reads and writes of part files. The lazy Ensure checks run outside it.
		/// </summary>
		private readonly object padlock = new object();
		private readonly SceneDataContainer.Factory sceneContainerFactory;
		private readonly SoundDataContainer.Factory soundContainerFactory;
		private readonly BackgroundDataContainer.Factory backgroundContainerFactory;
		private readonly HcpDataAdapter.Factory hcpDataAdapterFactory;
		private readonly ILocalizedResourceProvider resourceManager;
		private readonly IFileSystemService fileSystemService;
		/// <summary>
		/// Each unified container stays null until its Ensure method builds it. A non-null value is
		/// what that Ensure method checks to skip rebuilding.
		/// </summary>
		private UnifiedTagDataContainer unifiedTagContainer;
		private UnifiedPicturesDataContainer unifiedPicturesContainer;
		private UnifiedSoundDataContainer unifiedSoundContainer;
		private UnifiedBackgroundDataContainer unifiedBackgroundContainer;
		private UnifiedSceneDataContainer unifiedSceneContainer;
		private TagDataContainer userTagContainer;
		private PicturesDataContainer userPicturesContainer;
		private SoundDataContainer userSoundContainer;
		private SceneDataContainer userSceneContainer;
		private SceneDataContainer coreSceneContainer;
		/// <summary>
		/// These are observable views built from the cached hcp and audio models. StoreHcpData and
		/// StoreAudioData convert them back to models before writing.
		/// </summary>
		private ObservableHcpData hcpData;
		private ObservableAudioData audioData;

		/// <summary>
		/// Only records dependencies and describes the part files; nothing is read from disk here.
		/// The first property read triggers the file loading.
		/// </summary>
		public UnifiedDataRepository(
			string corePath,
			string userPath,
			SceneDataContainer.Factory sceneContainerFactory,
			SoundDataContainer.Factory soundContainerFactory,
			BackgroundDataContainer.Factory backgroundContainerFactory,
			HcpDataAdapter.Factory hcpDataAdapterFactory,
			ILocalizedResourceProvider resourceManager,
			IFileSystemService fileSystemService
		)
		{
			this.sceneContainerFactory = sceneContainerFactory;
			this.soundContainerFactory = soundContainerFactory;
			this.backgroundContainerFactory = backgroundContainerFactory;
			this.hcpDataAdapterFactory = hcpDataAdapterFactory;
			this.resourceManager = resourceManager;
			this.fileSystemService = fileSystemService;

			coreParts = new Dictionary<PackagePartKind, RepositoryPartData> {
				{ PackagePartKind.Content, RepositoryPartData.CreateContentPackagePart(corePath) },
			};

			userParts = new Dictionary<PackagePartKind, RepositoryPartData> {
				{ PackagePartKind.Content, RepositoryPartData.CreateContentPackagePart(userPath) },
				{ PackagePartKind.HcpData, RepositoryPartData.CreateHcpData(userPath) },
				{ PackagePartKind.AudioData, RepositoryPartData.CreateAudioData(userPath) },
			};
		}

		/// <summary>
		/// Each property getter first calls its Ensure method. The first read can therefore load
		/// files and throw, while later reads return the already built container.
		/// </summary>
		public ITagDataContainer Tags
		{
			get
			{
				this.EnsureTags();
				return unifiedTagContainer;
			}
		}

		public IPicturesDataContainer Pictures
		{
			get
			{
				this.EnsurePictures();
				return unifiedPicturesContainer;
			}
		}

		public ISoundDataContainer Sounds
		{
			get
			{
				this.EnsureSounds();
				return unifiedSoundContainer;
			}
		}

		public IBackgroundDataContainer Backgrounds
		{
			get
			{
				this.EnsureBackgrounds();
				return unifiedBackgroundContainer;
			}
		}

		public ISceneDataContainer Scenes
		{
			get
			{
				this.EnsureScenes();
				return this.unifiedSceneContainer;
			}
		}

		public ObservableHcpData HcpData
		{
			get
			{
				this.EnsureHcpData();
				return hcpData;
			}
		}

		public ObservableAudioData AudioData
		{
			get
			{
				this.EnsureAudioData();
				return audioData;
			}
		}

		/// <summary>
		/// Writes each user part as currently cached. Parts never loaded still have null CachedData
		/// and are skipped by StorePackagePartData.
		/// </summary>
		public void Flush()
		{
			foreach (var part in userParts.Values)
			{
				StorePackagePartData(part);
			}
		}

		/// <summary>
		/// Replaces the cached hcp model with a fresh conversion of hcpData, then writes it.
		/// hcpData is not ensured here, so HcpData should have been read first.
		/// </summary>
		public void StoreHcpData()
		{
			var part = userParts[PackagePartKind.HcpData];
			part.CachedData = hcpDataAdapterFactory(this).ObservableToModel(hcpData);
			StorePackagePartData(part);
		}

		/// <summary>
		/// Same pattern as StoreHcpData, using a new AudioDataAdapter and the audioData view.
		/// AudioData should have been read first.
		/// </summary>
		public void StoreAudioData()
		{
			var part = userParts[PackagePartKind.AudioData];
			part.CachedData = new AudioDataAdapter().ObservableToModel(audioData);
			StorePackagePartData(part);
		}

		/// <summary>
		/// UriHelpers.IsFromCore picks exactly one folder. There is no fallback, so a core URI is
		/// never looked up in the user folder, and the reverse.
		/// </summary>
		public Stream LoadStreamForUri(Uri uri)
		{
			return UriHelpers.IsFromCore(uri)
				? this.LoadStreamFromPackage(coreParts[PackagePartKind.Content], uri)
				: this.LoadStreamFromPackage(userParts[PackagePartKind.Content], uri);
		}

		public bool HasResource(Uri uri)
		{
			return UriHelpers.IsFromCore(uri)
					? this.HasResourceInPackage(coreParts[PackagePartKind.Content], uri)
					: this.HasResourceInPackage(userParts[PackagePartKind.Content], uri);
		}

		/// <summary>
		/// Writes always go to the user content folder, whatever the URI's origin.
		/// </summary>
		public void StoreStreamForUri(Uri uri, Stream stream)
		{
			StoreStreamToPackage(userParts[PackagePartKind.Content], uri, stream);
		}

		public void DeleteStreamForUri(Uri uri)
		{
			DeleteStreamFromPackage(userParts[PackagePartKind.Content], uri);
		}

		/// <summary>
		/// A null URI counts as absent rather than causing an exception.
		/// </summary>
		private bool HasResourceInPackage(RepositoryPartData part, Uri uri)
		{
			if (null == uri)
				return false;

			// Separators are turned to the platform's own so URI paths map onto file paths.
			var fileUri = this.fileSystemService.PathCombine(part.FullPath, UriHelpers.GetPath(uri)).Replace('/', System.IO.Path.DirectorySeparatorChar);

			return this.fileSystemService.FileExists(fileUri);
		}

		/// <summary>
		/// A null URI returns null, and a missing file throws FileNotFoundException carrying the
		/// resolved path. FileShare.Read lets other readers open the same file at once. The caller
		/// owns the returned stream and must dispose it.
		/// </summary>
		private Stream LoadStreamFromPackage(RepositoryPartData part, Uri uri)
		{
			if (null == uri)
				return null;

			var fileUri = this.fileSystemService.PathCombine(part.FullPath, UriHelpers.GetPath(uri)).Replace('/', System.IO.Path.DirectorySeparatorChar);

			if (!this.fileSystemService.FileExists(fileUri))
				throw new FileNotFoundException($"File not found for stream {uri}", fileUri);

			return new XorStream(this.fileSystemService.FileOpen(fileUri, FileMode.Open, FileAccess.Read, FileShare.Read), true, 97);
		}

		/// <summary>
		/// Creates the target folder first, then overwrites any existing file because of
		/// FileMode.Create. The source stream is copied from its current position to its end.
		/// </summary>
		private void StoreStreamToPackage(RepositoryPartData part, Uri uri, Stream stream)
		{
			if (null == uri)
				throw new ArgumentException("URI cannot be null", nameof(uri));

			var fileUri = this.fileSystemService.PathCombine(part.FullPath, UriHelpers.GetPath(uri)).Replace('/', System.IO.Path.DirectorySeparatorChar);

			this.fileSystemService.DirectoryEnsure(fileSystemService.PathDirectoryName(fileUri));
			using (var writeFileStream = this.fileSystemService.FileOpen(fileUri, FileMode.Create, FileAccess.Write))
			{
				var writeStream = new XorStream(writeFileStream, false, 97);
				stream.CopyTo(writeStream);
			}
		}

		/// <summary>
		/// Deleting a resource whose file does not exist does nothing.
		/// </summary>
		private void DeleteStreamFromPackage(RepositoryPartData part, Uri uri)
		{
			if (null == uri)
				throw new ArgumentException("URI cannot be null", nameof(uri));

			var fileUri = this.fileSystemService.PathCombine(part.FullPath, UriHelpers.GetPath(uri));

			if (this.fileSystemService.FileExists(fileUri))
				this.fileSystemService.FileDelete(fileUri);
		}

		private static readonly Logger<UnifiedDataRepository> Log = new NLogLogger<UnifiedDataRepository>();

		/// <summary>
		/// A part is read at most once; a corrupt file is logged and replaced by an empty model
		/// rather than failing the load. A file that cannot be read is left as it is and the error
		/// is thrown, so a later load reads it again.
		/// </summary>
		private void LoadPackagePartData(RepositoryPartData part, bool failIfNotExists)
		{
			if (part.CachedData != null)
				return;

			if (this.fileSystemService.FileExists(part.FileWithPath))
			{
				try
				{
					// The existence check runs outside this lock, so the file can disappear before
					// it is opened. The resulting FileNotFoundException is an IOException and is
					// rethrown by the filter below.
					lock (this.padlock)
					{
						using (var stream = this.fileSystemService.FileOpen(part.FileWithPath, FileMode.Open, FileAccess.Read))
						{
							// Note the XmlSerializer is thread safe.
							part.CachedData = new XmlSerializer(part.DataType).Deserialize(stream);
						}
					}
				}
				catch (Exception e) when (!(e is IOException || e is UnauthorizedAccessException || e.InnerException is IOException))
				{
					Log.LogException(e, $"Unable to read '{part.FileWithPath}'. Recreating part content.");
					part.CachedData = Activator.CreateInstance(part.DataType);
				}
			}
			else
			{
				// Only the core content part gets true here, through EnsurePartLoaded with
				// mustBeInCore. Every user part passes false.
				if (failIfNotExists)
				{
					throw new FileNotFoundException($"File not found for part {part.Kind}: {part.FileWithPath}");
				}

				// A missing optional file starts as an empty model of the part's type. Flush later
				// writes it out, so the file then exists.
				part.CachedData = Activator.CreateInstance(part.DataType);
			}
		}

		/// <summary>
		/// Nothing is written for a part that was never loaded. FileMode.Create truncates the old
		/// file, and FileShare.None keeps other openers out while the model is serialized.
		/// </summary>
		private void StorePackagePartData(RepositoryPartData part)
		{
			var data = part.CachedData;
			if (null == data)
				return;

			lock (padlock)
			{
				this.fileSystemService.DirectoryEnsure(fileSystemService.PathDirectoryName(part.FileWithPath));
				using (var stream = this.fileSystemService.FileOpen(part.FileWithPath, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					// We lock for write as XmlSerializer isn't thread safe here.
					XmlSerializer serializer = new XmlSerializer(part.DataType);
					serializer.Serialize(stream, data);
				}
			}
		}

		/// <summary>
		/// Loads the core copy of a kind when core registers one, and the user copy when user
		/// registers one. With mustBeInCore, the kind must be registered for core and its core file
		/// must exist. For example, HcpData with false loads only the user part, because core has
		/// no HcpData entry.
		/// </summary>
		private void EnsurePartLoaded(PackagePartKind kind, bool mustBeInCore)
		{
			if (coreParts.ContainsKey(kind))
			{
				this.LoadPackagePartData(coreParts[kind], mustBeInCore);
			}
			else if (mustBeInCore)
			{
				throw new Exception($"Package part '{kind}' should be in core package but has not been registered.");
			}
			if (userParts.ContainsKey(kind))
			{
				this.LoadPackagePartData(userParts[kind], false);
			}
		}

		/// <summary>
		/// Builds core and user tag containers from the two content models and joins them. The
		/// first Ensure call loads both content files; later calls find CachedData set and return
		/// early inside LoadPackagePartData.
		/// </summary>
		private void EnsureTags()
		{
			if (unifiedTagContainer != null)
				return;

			EnsurePartLoaded(PackagePartKind.Content, true);

			var core = new TagDataContainer(
														((ContentPackageModel)coreParts[PackagePartKind.Content].CachedData).Tags,
														new Dictionary<Guid, Observables.ObservableTag>(),
														this, resourceManager
													);
			core.Initialize();

			// The cast assumes a non-null model. LoadPackagePartData fills CachedData whether the
			// user file is missing or corrupt.
			var userModel = (ContentPackageModel)userParts[PackagePartKind.Content].CachedData;
			this.userTagContainer = new TagDataContainer(
															userModel.Tags,
															new Dictionary<Guid, Observables.ObservableTag>(),
															this, resourceManager
														);
			this.userTagContainer.Initialize();
			unifiedTagContainer = new UnifiedTagDataContainer(core, userTagContainer);
		}

		private void EnsurePictures()
		{
			if (unifiedPicturesContainer != null)
				return;

			EnsurePartLoaded(PackagePartKind.Content, true);

			// The final argument is true for the core container and false for the user one, the
			// same pattern used for sounds, backgrounds and scenes.
			var core = new PicturesDataContainer(
																			((ContentPackageModel)coreParts[PackagePartKind.Content].CachedData).Pictures,
																			new Dictionary<Guid, Observables.ObservablePicture>(),
																			this, resourceManager, true
			                                    );
			core.Initialize();

			var userModel = (ContentPackageModel)userParts[PackagePartKind.Content].CachedData;
			userPicturesContainer = new PicturesDataContainer(
																			 userModel.Pictures,
																			 new Dictionary<Guid, Observables.ObservablePicture>(),
																			 this, resourceManager, false
			                                                 );
			userPicturesContainer.Initialize();

			this.unifiedPicturesContainer = new UnifiedPicturesDataContainer(core, userPicturesContainer);
		}

		private void EnsureSounds()
		{
			if (unifiedSoundContainer != null)
				return;

			// Reading Sounds therefore also builds the tag containers before any sound container
			// exists.
			EnsureTags();

			this.EnsurePartLoaded(PackagePartKind.Content, true);

			var coreModel = (ContentPackageModel)coreParts[PackagePartKind.Content].CachedData;
			var core = soundContainerFactory(
																	coreModel.Sounds,
																	new Dictionary<Guid, Observables.ObservableSound>(),
																	this, true
			                                );
			core.Initialize();

			var userModel = (ContentPackageModel)userParts[PackagePartKind.Content].CachedData;
			this.userSoundContainer = soundContainerFactory(
			                                        userModel.Sounds,
			                                        new Dictionary<Guid, Observables.ObservableSound>(),
			                                        this, false
			                                );
			this.userSoundContainer.Initialize();

			this.unifiedSoundContainer = new UnifiedSoundDataContainer(core, userSoundContainer);
		}

		private void EnsureBackgrounds()
		{
			if (this.unifiedBackgroundContainer != null)
				return;

			// Tags and sounds are ensured before backgrounds. The user background container is
			// kept only inside the unified container, unlike the user containers of other kinds.
			this.EnsureTags();
			this.EnsureSounds();

			this.EnsurePartLoaded(PackagePartKind.Content, true);

			var coreModel = (ContentPackageModel)coreParts[PackagePartKind.Content].CachedData;
			var core = this.backgroundContainerFactory(
																				coreModel.Backgrounds,
			                                                                    new Dictionary<Guid, Observables.ObservableBackground>(),
																				this, true
			                                );
			core.Initialize();

			var userModel = (ContentPackageModel)userParts[PackagePartKind.Content].CachedData;
			var user = this.backgroundContainerFactory(
																				userModel.Backgrounds,
																				new Dictionary<Guid, Observables.ObservableBackground>(),
																				this, false
			                                );
			user.Initialize();

			this.unifiedBackgroundContainer = new UnifiedBackgroundDataContainer(core, user);
		}

		private void EnsureScenes()
		{
			if (this.unifiedSceneContainer != null)
				return;

			// Same order as backgrounds: tags, then sounds, then scenes. Both the core and the
			// user scene containers are also kept as fields.
			this.EnsureTags();
			this.EnsureSounds();
			this.EnsurePartLoaded(PackagePartKind.Content, true);

			var coreModel = (ContentPackageModel)coreParts[PackagePartKind.Content].CachedData;
			this.coreSceneContainer = this.sceneContainerFactory(
			                                        coreModel.Scenes,
			                                        new Dictionary<Guid, Observables.ObservableScene>(),
			                                        this, true
			                                );
			this.coreSceneContainer.Initialize();

			var userModel = (ContentPackageModel)userParts[PackagePartKind.Content].CachedData;
			this.userSceneContainer = this.sceneContainerFactory(
			                                        userModel.Scenes,
			                                        new Dictionary<Guid, Observables.ObservableScene>(),
			                                        this, false
			                                );
			this.userSceneContainer.Initialize();

			this.unifiedSceneContainer = new UnifiedSceneDataContainer(this.coreSceneContainer, this.userSceneContainer);
		}

		private void EnsureHcpData()
		{
			if (null != hcpData)
				return;

			// Scenes are built before hcp data, and only the user HcpData part is loaded because
			// core registers none. The adapter is created with this repository as its argument.
			this.EnsureScenes();
			this.EnsurePartLoaded(PackagePartKind.HcpData, false);

			if (userParts[PackagePartKind.HcpData].CachedData == null)
				userParts[PackagePartKind.HcpData].CachedData = new HcpDataModel();

			hcpData = hcpDataAdapterFactory(this).ModelToObservable((HcpDataModel)userParts[PackagePartKind.HcpData].CachedData);
		}

		private void EnsureAudioData()
		{
			if (null != audioData)
				return;

			// Audio data needs no other container, so only the user AudioData part is loaded, with
			// no core lookup.
			this.EnsurePartLoaded(PackagePartKind.AudioData, false);

			if (userParts[PackagePartKind.AudioData].CachedData == null)
				userParts[PackagePartKind.AudioData].CachedData = new AudioDataModel();

			audioData = new AudioDataAdapter().ModelToObservable((AudioDataModel)userParts[PackagePartKind.AudioData].CachedData);
		}

		/// <summary>
		/// Autofac delegate factory. DataStorage calls it with corePath and userPath, and the
		/// container supplies the remaining constructor arguments.
		/// </summary>
		public delegate UnifiedDataRepository Factory(string corePath, string userPath);
	}
}
