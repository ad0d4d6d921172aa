/*
 * Loads appconfig.json from the app's assets into flat configuration keys. Build returns the same
 * object, so it is both the source and the provider. A missing file leaves the data empty. Any
 * exception is logged at debug level and swallowed.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.Configuration;

namespace Syrora.MpHal.MediumService.Android.Configuration
{
	public class ConfigurationProvider : Microsoft.Extensions.Configuration.ConfigurationProvider, IConfigurationSource
	{
		private readonly ILogger? logger;

		public ConfigurationProvider(ILoggerProvider? loggerProvider = null)
		{
			logger = loggerProvider?.GetLogger<ConfigurationProvider>();
		}

		/// <summary>
		/// Lists the assets root and returns null when appconfig.json is absent there.
		/// </summary>
		public string? ReadConfigJson()
		{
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

				// Reads the JSON into keys: names of nested objects are joined with the key
				// delimiter, and a scalar value is kept as its text.
				System.ReadOnlySpan<byte> bytes = System.Text.Encoding.UTF8.GetBytes(json);
				var reader = new System.Text.Json.Utf8JsonReader(bytes);
				// Holds the names of the enclosing objects. The root object is never pushed
				// because no property name comes before it, and its closing brace finds the stack
				// empty.
				var path = new System.Collections.Generic.Stack<string>();

				while (reader.Read())
				{
					if (reader.TokenType == System.Text.Json.JsonTokenType.PropertyName)
					{
						var key = reader.GetString();

						reader.Read();

						if (reader.TokenType == System.Text.Json.JsonTokenType.StartObject)
						{
							path.Push(key);
							continue;
						}

						if (reader.TokenType == System.Text.Json.JsonTokenType.StartArray)
						{
							// Skip passes over the whole array, including any objects inside it,
							// so arrays yield no keys and the stack stays balanced.
							reader.Skip();
							continue;
						}

						// A string is unescaped, null stays null, and a number or boolean keeps
						// its raw text.
						var value = reader.TokenType == System.Text.Json.JsonTokenType.String ? reader.GetString()
							: reader.TokenType == System.Text.Json.JsonTokenType.Null ? null
							: System.Text.Encoding.UTF8.GetString(reader.ValueSpan);

						// Reverse is needed because a stack enumerates from the top. For
						// {"Ble":{"Scan":{"Window":30}}} the stack holds Scan and Ble, and the
						// entry becomes Ble:Scan:Window = "30". A duplicate key makes Add throw,
						// which ends loading and keeps the keys added before it.
						Data.Add(ConfigurationPath.Combine(path.Reverse().Append(key)), value);
					}
					else if (reader.TokenType == System.Text.Json.JsonTokenType.EndObject && path.Count > 0)
					{
						path.Pop();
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
