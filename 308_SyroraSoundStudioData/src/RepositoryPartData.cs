/*
 * Describes one stored part of a package: where its XML file lives, which model type it
 * deserializes to, and the model once loaded. The three factory methods are the only way to create
 * instances. Each fixes a subfolder and the shared file name content.dat under the given base
 * path. The repository keeps one instance per kind and fills CachedData lazily.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Syrora.SoundStudio.Data.Package;
using Syrora.SoundStudio.Logging;

namespace Syrora.SoundStudio.Data
{
	internal sealed class RepositoryPartData
	{
		private const string ContentPath = "content/";
		private const string HcpDataPath = "hcpData/";
		private const string AudioDataPath = "audio/";
		private const string FileName = "content.dat";

		private RepositoryPartData() { }

		public string BasePath { get; set; }

		/// <summary>
		/// FullPath is the folder used as the root for resource files, and FileWithPath adds
		/// content.dat to it. With base path /data on a system that uses '/' as separator, the
		/// content part gives /data/content/ and /data/content/content.dat.
		/// </summary>
		public string FullPath
		{
			get { return Path.Combine(BasePath, PartPath); }
		}

		public string FileWithPath
		{
			get { return Path.Combine(BasePath, this.PartPath, this.PartFile); }
		}

		public PackagePartKind Kind { get; private set; }

		public Type DataType { get; private set; }

		/// <summary>
		/// Null means not yet loaded. Writing skips a part while this is null.
		/// </summary>
		public object CachedData { get; set; }

		private string PartFile { get; set; }

		private string PartPath { get; set; }

		public static RepositoryPartData CreateContentPackagePart(String basePath)
		{
			return new RepositoryPartData {
				Kind = PackagePartKind.Content,
				BasePath = basePath,
				PartPath = ContentPath,
				PartFile = FileName,
				DataType = typeof(Model.ContentPackageModel)
			};
		}

		public static RepositoryPartData CreateHcpData(string basePath)
		{
			return new RepositoryPartData {
				Kind = PackagePartKind.HcpData,
				BasePath = basePath,
				PartPath = HcpDataPath,
				PartFile = FileName,
				DataType = typeof(Model.Hcp.HcpDataModel)
			};
		}

		public static RepositoryPartData CreateAudioData(string basePath)
		{
			return new RepositoryPartData {
				Kind = PackagePartKind.AudioData,
				BasePath = basePath,
				PartPath = AudioDataPath,
				PartFile = FileName,
				DataType = typeof(Model.Audio.AudioDataModel)
			};
		}
	}
}
