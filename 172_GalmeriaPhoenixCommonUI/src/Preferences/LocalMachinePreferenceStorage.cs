/*
 * Keeps local-machine preferences in a cache that is read from the preferences XML on the first
 * load or save. Each registered cleaner rewrites the XML in turn, and the result is deserialized
 * with the registered extra types. Saves change only the cache and mark it dirty, and Commit
 * writes the whole cache back as XML only when something changed. Every public member runs under
 * one lock, so loads, saves and commits do not overlap.
 */
namespace Galmeria.Phoenix.CommonUI.Preferences
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;

	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.Composition;

	[Export(typeof(IPreferenceStorage), IsSingleton = true)]
	public class LocalMachinePreferenceStorage : IPreferenceStorage, ILoggable
	{
		private readonly IPreferenceFileSystem preferenceFileSystem;
		private readonly IEnumerable<ILocalPreferenceCleaner> localPreferenceCleaners;
		
		public StorageScope StorageScope
		{
			get { return StorageScope.LocalMachine; }
		}
		public ILogging Logging { get; private set; }
       
        [ImportingConstructor]
		public LocalMachinePreferenceStorage(
			IPreferenceFileSystem preferenceFileSystem,
			IEnumerable<ILocalPreferenceCleaner> localPreferenceCleaners,
			[Instance(IsOptional = true)] ILogging<LocalMachinePreferenceStorage> logging = null)
		{
			this.preferenceFileSystem = preferenceFileSystem;
			this.localPreferenceCleaners = localPreferenceCleaners;
			this.Logging = logging;
		}

        private bool IsCacheLoaded
        {
            get { return this.cache != null; }
        }

		/// <summary>
		/// Extra types passed to the XML reader and writer. The file is read only once, so a type
		/// must be registered before the first load or save if its stored entries are to be read.
		/// </summary>
		private readonly List<Type> extraTypes = new List<Type>();
		private readonly object locker = new object();
		
		/// <summary>
		/// Null means the file has not been read yet. After LoadCacheFromFile this is never null
		/// again, because its finally block always assigns a dictionary.
		/// </summary>
		private SerializableDictionary<string, object> cache;
		private bool isCacheDirty;

		#region Public implementation of IPreferenceStorage
    
		public bool TryLoadValue<T>(PreferencePath path, out T value)
		{
			bool loaded;

			lock (this.locker)
			{
				if (!this.IsCacheLoaded)
				{
					this.LoadCacheFromFile();
				}

				var fullPath = path.FullPath;
				object objectValue;
				if (this.cache.TryGetValue(fullPath, out objectValue))
				{
					if (objectValue is T)
					{
						value = (T)objectValue;
						loaded = true;
					}
					else if (typeof(T).IsEnum && objectValue is int && Enum.IsDefined(typeof(T), objectValue))
					{
						value = (T)Enum.ToObject(typeof(T), objectValue);
						this.Log().Error($"Invalid type found in the preference file for '{fullPath}'. Found '{objectValue?.GetType().FullName}' type with value '{objectValue}' will be casted to Enum type {typeof(T).FullName} with value '{value}'.");
                        this.SaveValue(path, value);
						loaded = true;
					}
					else
					{
						// The wrong-typed entry stays in the cache. The caller gets the default
						// and false, and the entry is written back unchanged on the next commit.
						this.Log().Error($"Invalid type found in the preference file for '{fullPath}'. Expected a value of type {typeof(T).FullName}, found the value '{objectValue?.GetType().FullName}' instead. Resetting to default value of {typeof(T).FullName}.");
						value = default(T);
						loaded = false;
					}
				}
				else
				{
					value = default(T);
					loaded = false;
				}
			}

			return loaded;
		}
        
		public void SaveValue<T>(PreferencePath path, T value)
		{
			lock (this.locker)
			{
				if (!this.IsCacheLoaded)
				{
					this.LoadCacheFromFile();
				}

				this.cache[path.FullPath] = value;

				this.isCacheDirty = true;
			}
		}

		public void Commit()
		{
			lock (this.locker)
			{
				// A commit with no save since the last commit does not touch the file.
				if (this.isCacheDirty)
				{
					this.SaveCacheToFile();

					this.isCacheDirty = false;
				}
			}
		}

		public void RegisterType(Type type)
		{
			lock (this.locker)
			{
				if (!this.extraTypes.Contains(type))
				{
					this.extraTypes.Add(type);
				}
			}
		}

		#endregion Public implementation of IPreferenceStorage

		#region Private implementation

		private void LoadCacheFromFile()
		{
			var result = new SerializableDictionary<string, object>();

			string xmlContent = null;
			try
			{
				xmlContent = this.preferenceFileSystem.ReadPreferencesXmlContent();

				// The finally block still runs, so with no file the cache becomes an empty
				// dictionary.
				if (xmlContent == null)
				{
					return;
				}

				// Remove old preference options if defined.
				foreach (var localPreferenceCleaner in this.localPreferenceCleaners)
				{
					// The cleaners run in a chain, and each one gets the XML returned by the one
					// before it.
					xmlContent = localPreferenceCleaner.CleanPreferencesXmlContent(xmlContent);
				}

				using (var textReader = new System.IO.StringReader(xmlContent))
				{
					var settings = new XmlReaderSettings
					{
						IgnoreWhitespace = true,
						IgnoreComments = true
					};

					using (var xmlReader = XmlReader.Create(textReader, settings))
					{
						var loadedData = new SerializableDictionary<string, object>();
						loadedData.ReadXml(xmlReader, this.extraTypes.ToArray());
						// The result is replaced only after the whole read succeeds. Any exception
						// leaves an empty cache, so every preference reads as missing, and the
						// next commit overwrites the file.
						result = loadedData;
					}
				}
			}
			catch (Exception ex)
			{
				LogException("Unable to read the preferences XML with content='" + xmlContent + "'", ex);
			}
			finally
			{
				this.cache = result;
			}
		}

        private void SaveCacheToFile()
        {
			if (!this.IsCacheLoaded)
			{
				// There is nothing to write.
				return;
			}

			try
			{
				var stringBuilder = new StringBuilder();
				using (var stringWriter = new System.IO.StringWriter(stringBuilder))
				{
					var settings = new XmlWriterSettings
					{
						Indent = true,
						OmitXmlDeclaration = true
					};
					using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
					{
						this.cache.WriteXml(xmlWriter, extraTypes.ToArray());
					}
				}
				this.preferenceFileSystem.WritePreferencesXmlContent(stringBuilder.ToString());
			}
			catch (Exception ex)
			{
				LogException("Unable to write the preferences XML.", ex);
			}
		}

		private void LogException(string message, Exception ex)
        {
            this.Log().Error(message, ex);
            // Logs the inner exception as its own entry so its details are not lost.
            if (ex.InnerException != null)
            {
                this.Log().Error("Inner Exception", ex.InnerException);
            }
        }

		#endregion Private implementation
	}
}
