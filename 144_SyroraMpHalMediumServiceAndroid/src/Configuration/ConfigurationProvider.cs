using System;
using System.IO;
using System.Linq;
using Android.App;
using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.Configuration;

namespace Syrora.MpHal.MediumService.Android.Configuration
{
	/// <summary>
	/// Acts as both the configuration source and its provider, so Build hands back this same
	/// instance.
	/// </summary>
	public class ConfigurationProvider : Microsoft.Extensions.Configuration.ConfigurationProvider, IConfigurationSource
	{
		private readonly ILogger? logger;

		public ConfigurationProvider(ILoggerProvider? loggerProvider = null)
		{
			logger = loggerProvider?.GetLogger<ConfigurationProvider>();
		}

		public string? ReadConfigJson()
		{
			// The asset is looked up at the root of the packaged assets; when it is missing the
			// method returns null instead of throwing.
			var files = Application.Context.Assets.List(string.Empty);
			string? jsonText;
			if (files.Contains("appconfig.json"))
			{
				using (StreamReader sr = new StreamReader(Application.Context.Assets.Open("appconfig.json")))
				{
					jsonText = sr.ReadToEnd();
				}
			}
			else
			{
				return null;
			}

			return jsonText;
		}

		public override void Load()
		{
			try
			{
				var json = ReadConfigJson();
				if (json == null)
				{ 
					return; 
				}

				// Reads the JSON flat: every property name, at any depth, becomes a key whose
				// value is read from the next token.
				System.ReadOnlySpan<byte> bytes = System.Text.Encoding.UTF8.GetBytes(json);
				var reader = new System.Text.Json.Utf8JsonReader(bytes);

				while (reader.Read())
				{
					if (reader.TokenType == System.Text.Json.JsonTokenType.PropertyName)
					{
						var key = reader.GetString();

						reader.Read();

						// GetString throws for a non-string value, such as a number or an object;
						// the catch below then stops loading, but the keys added before it are
						// kept.
						var value = reader.GetString();

						// A repeated key makes Data.Add throw, which also ends the load at that
						// point.
						Data.Add(key, value);
					}
				}
			}
			catch(Exception ex)
			{
				logger?.Debug(ex.ToString());
			}
		}

		public IConfigurationProvider Build(IConfigurationBuilder builder)
		{
			return this;
		}
	}
}
