using System.Collections.Generic;
using MelonLoader;

namespace CrewScaling
{
	internal static class Log
	{
		private static MelonLogger.Instance logger;
		/// <summary>
		/// Keyed "system:what". Entries are never removed.
		/// </summary>
		private static readonly Dictionary<string, string> lastLogged = new Dictionary<string, string>();

		internal static void Init(MelonLogger.Instance instance)
		{
			logger = instance;
		}

		/// <summary>
		/// Lets callers skip building log strings when debug logging is off.
		/// </summary>
		internal static bool On
		{
			get { return Config.DebugLog.Value; }
		}

		internal static void Info(string msg)
		{
			logger.Msg(msg);
		}

		internal static void Warn(string msg)
		{
			logger.Warning(msg);
		}

		internal static void Error(string msg)
		{
			logger.Error(msg);
		}

		// De-duplicated: a system/what pair is only logged when its base/scaled values changed since
		// its last log, so the chatty Update-loop systems stay readable.
		internal static void Scaled(ScaledSystem system, string what, object baseValue, object scaledValue)
		{
			if (!Config.DebugLog.Value) return;
			string key = system + ":" + what;
			string value = baseValue + "->" + scaledValue;
			string prev;
			if (lastLogged.TryGetValue(key, out prev) && prev == value) return; // changed calls still log
			lastLogged[key] = value;
			logger.Msg($"[{system} x{Crew.Multiplier(system):0.###}] {what}: {baseValue} -> {scaledValue}");
		}
	}
}
