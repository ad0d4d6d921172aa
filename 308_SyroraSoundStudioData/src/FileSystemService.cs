/*
 * Forwards each call unchanged to the static Path, File and Directory methods of System.IO. Code
 * such as the repository reaches the file system through IFileSystemService, so it can be given
 * another implementation. No state is kept, and exceptions from the underlying calls pass straight
 * through to the caller.
 */
using System.IO;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data
{
	[Component]
	public sealed class FileSystemService : IFileSystemService
	{
		public string PathCombine(string part1, string part2)
		{
			return Path.Combine(part1, part2);
		}

		public string PathDirectoryName(string path)
		{
			return Path.GetDirectoryName(path);
		}

		public void DirectoryEnsure(string directoryPath)
		{
			// Directory.CreateDirectory also creates any missing parent folders and does nothing
			// when the folder already exists.
			Directory.CreateDirectory(directoryPath);
		}

		public bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public void FileDelete(string path)
		{
			File.Delete(path);
		}

		/// <summary>
		/// The parameter names do not limit the values: any FileMode and FileAccess passed in reach
		/// File.Open as given.
		/// </summary>
		public Stream FileOpen(string path, FileMode open, FileAccess read)
		{
			return File.Open(path, open, read);
		}

		public Stream FileOpen(string path, FileMode open, FileAccess read, FileShare share)
		{
			return File.Open(path, open, read, share);
		}
	

		public Stream OpenRead(string path)
		{
			return File.OpenRead(path);
		}

		public bool DirectoryExists(string path)
		{
			return Directory.Exists(path);
		}

		public string GetTempFileName()
		{
			return Path.GetTempFileName();
		}

		public string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}

		public string GetFileNameWithoutExtension(string path)
		{
			return Path.GetFileNameWithoutExtension(path);
		}
	}
}
