/*
 * Stand-in for the Xam.Plugins.Settings package (namespace Plugin.Settings): CrossSettings.Current with the two
 * calls the app makes (AddOrUpdateValue, GetValueOrDefault on strings). The values are kept in one file,
 * settings.json, in CrossSettings.Folder (set by the host; default: the current directory). The file is read at
 * the first use of a folder and written on each change.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		private const string FileName = "settings.json";

		private static SettingsFile _current;

		/// <summary>
		/// Folder of the settings file (the device's data folder).
		/// </summary>
		public static string Folder = Directory.GetCurrentDirectory();

		public static SettingsFile Current
		{
			get
			{
				string path = Path.Combine(Folder, FileName);
				if (_current == null || _current.FilePath != path)
				{
					_current = new SettingsFile(path);
				}
				return _current;
			}
		}
	}

	public class SettingsFile
	{
		private readonly object _lock = new object();
		private readonly Dictionary<string, string> _values;
		private readonly DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(Dictionary<string, string>));

		internal string FilePath { get; }

		internal SettingsFile(string filePath)
		{
			FilePath = filePath;
			if (File.Exists(filePath))
			{
				using (var stream = File.OpenRead(filePath))
				{
					_values = (Dictionary<string, string>)_serializer.ReadObject(stream);
				}
			}
			else
			{
				_values = new Dictionary<string, string>();
			}
		}

		public bool AddOrUpdateValue(string key, string value)
		{
			lock (_lock)
			{
				_values[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
				using (var stream = File.Create(FilePath))
				{
					_serializer.WriteObject(stream, _values);
				}
			}
			return true;
		}

		public string GetValueOrDefault(string key, string defaultValue)
		{
			lock (_lock)
			{
				string value;
				return _values.TryGetValue(key, out value) ? value : defaultValue;
			}
		}
	}
}
