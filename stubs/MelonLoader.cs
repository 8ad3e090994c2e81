// Stand-in for MelonLoader, which can't be had here: the members the mod and the example host call.
// Preferences are read from UserData/MelonPreferences.cfg (TOML) under the working directory.
using System;
using System.IO;
using System.Reflection;
using Tomlet;
using Tomlet.Models;

namespace MelonLoader
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class MelonInfoAttribute : Attribute
	{
		public Type SystemType { get; }
		public string Name { get; }
		public string Version { get; }
		public string Author { get; }

		public MelonInfoAttribute(Type type, string name, string version, string author)
		{
			SystemType = type;
			Name = name;
			Version = version;
			Author = author;
		}
	}

	public abstract class MelonMod
	{
		public MelonLogger.Instance LoggerInstance { get; }
		public HarmonyLib.Harmony HarmonyInstance { get; }

		protected MelonMod()
		{
			MelonInfoAttribute info = GetType().Assembly.GetCustomAttribute<MelonInfoAttribute>();
			LoggerInstance = new MelonLogger.Instance(info?.Name ?? GetType().Name);
			HarmonyInstance = new HarmonyLib.Harmony(GetType().Assembly.FullName);
		}

		public virtual void OnInitializeMelon() { }

		public virtual void OnUpdate() { }
	}

	public static class MelonLogger
	{
		public class Instance
		{
			private readonly string name;

			public Instance(string name)
			{
				this.name = name;
			}

			/// <summary>
			/// This stub writes messages only to the console, whereas MelonLoader also writes them
			/// to its log file.
			/// </summary>
			public void Msg(string msg) => Console.WriteLine($"[{name}] {msg}");

			public void Warning(string msg) => Console.WriteLine($"[{name}] [WARNING] {msg}");

			public void Error(string msg) => Console.WriteLine($"[{name}] [ERROR] {msg}");
		}
	}

	public static class MelonPreferences
	{
		public static string FilePath => Path.Combine("UserData", "MelonPreferences.cfg");

		public static MelonPreferences_Category CreateCategory(string identifier, string displayName)
		{
			TomlTable table = null;
			if (File.Exists(FilePath))
			{
				TomlDocument doc = new TomlParser().Parse(File.ReadAllText(FilePath));
				if (doc.ContainsKey(identifier)) table = doc.GetSubTable(identifier);
			}
			return new MelonPreferences_Category(table);
		}
	}

	public class MelonPreferences_Category
	{
		private readonly TomlTable table;

		internal MelonPreferences_Category(TomlTable table)
		{
			this.table = table;
		}

		/// <summary>
		/// The stub only reads the file: display_name and description are ignored and nothing is
		/// written back, whereas MelonLoader saves entries and their defaults to
		/// MelonPreferences.cfg.
		/// </summary>
		public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value, string display_name, string description)
		{
			var entry = new MelonPreferences_Entry<T> { Value = default_value };
			if (table != null && table.TryGetValue(identifier, out TomlValue value))
				entry.Value = (T)TomletMain.To(typeof(T), value, null);
			return entry;
		}
	}

	public class MelonPreferences_Entry<T>
	{
		public T Value { get; set; }
	}
}
