/*
 * Answers questions about instruction videos by combining two sources: a configuration document
 * listing video categories and file ids, loaded lazily through the configuration manager, and an
 * XML map that resolves a file id to a file name. A video counts only if its mapped file exists on
 * disk, which is how both counting methods filter configured entries. CreateVideoUri turns a
 * mapped file name into a Uri.
 */
using System;
using System.IO;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos
{
	/// <inheritdoc cref="IInstructionVideosSupport" />
	[Export(typeof(IInstructionVideosSupport), IsSingleton = true)]
	internal class InstructionVideosSupport : IInstructionVideosSupport, ILoggable
	{
		/// <summary>
		/// Cache for the all-categories count, filled on the first VideoFilesCount call and never
		/// reset, so files added or removed afterwards are not reflected.
		/// </summary>
		private int? videosCount;
		private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
		private readonly Lazy<InstructionVideosConfiguration> videosConfiguration;
		private readonly Lazy<ILogging<InstructionVideosSupport>> logging;

		public ILogging Logging => logging?.Value;

		private readonly Lazy<ExternalResourceFilePathResolver> videosFileMap = new (() => new ExternalResourceFilePathResolver("Media/Videos/InstructionVideosMap.xml"));

		#region Constructor

		[ImportingConstructor]
		public InstructionVideosSupport(Lazy<IConfigurationManagerSupport> configurationManagerSupport,
										[Instance(IsOptional = true)] Lazy<ILogging<InstructionVideosSupport>> logging = null)
		{
			this.logging = logging;
			this.configurationManagerSupport = configurationManagerSupport;

			// Loaded once on first access; a failed load is logged and cached as null, which
			// ConfigurationFileExist reports as false.
			videosConfiguration = new Lazy<InstructionVideosConfiguration>(() =>
			{
				const string configurationDocumentKey = "InstructionVideosConfiguration";
				const string category = "CommonUI";

				InstructionVideosConfiguration config = this.configurationManagerSupport.Value.LoadConfigurationDocument<InstructionVideosConfiguration>(configurationDocumentKey, category);

				if (config == null)
				{
					typeof(InstructionVideosSupport).Logger().Error("Configuration file for the Instruction Videos could not be loaded.");
				}

				return config;
			});
		}

		#endregion

		/// <inheritdoc />
		public bool ConfigurationFileExist => videosConfiguration.Value != null;

		/// <inheritdoc />
		public int VideoFilesCount()
		{
			videosCount ??= (from singleCategory in videosConfiguration.Value.VideoCategories
							 from singleFile in singleCategory.VideoFiles
							 where VideoExists(singleFile.Id)
							 select singleFile).Count();
			return videosCount.Value;

		}

		/// <inheritdoc />
		public int VideoFilesCount(VideoCategory category)
		{
			// Not cached: each call rescans the matching categories and checks the disk again.
			return (from singleCategory in videosConfiguration.Value.VideoCategories.Where(singleCategory => singleCategory.Id.Equals(category.Id))
					from singleFile in singleCategory.VideoFiles
					where VideoExists(singleFile.Id)
					select singleFile).Count();
		}

		/// <inheritdoc />
		public Uri CreateVideoUri(string fileId)
		{
			string fileName = videosFileMap.Value.GetFileName(fileId);
			if (fileName == null)
			{
				return null;
			}

			return new Uri(fileName);
		}

		/// <inheritdoc />
		public bool VideoExists(string fileId)
		{
			// File.Exists returns false for a null path, so an unmapped id counts as missing.
			return File.Exists(videosFileMap.Value.GetFileName(fileId));
		}
	}
}
