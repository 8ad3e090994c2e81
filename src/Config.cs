/*
 * Registers the mod's MelonPreferences settings in two categories: general switches (master
 * enable, default and override crew size, debug logging) and, for each system in the defaults
 * table, an enable flag plus a K coefficient. Init must run before Get or any entry's Value is
 * read, since the static fields stay null and the systems dictionary stays empty until then.
 */
using System.Collections.Generic;
using MelonLoader;

namespace CrewScaling
{
	public sealed class SystemConfig
	{
		public MelonPreferences_Entry<bool> Enabled;
		/// <summary>
		/// Per-crew-member coefficient; for example K 0.40 with crew size 3 gives 1 + 0.40 * 2 =
		/// 1.8.
		/// </summary>
		public MelonPreferences_Entry<float> K;
	}

	public static class Config
	{
		public static MelonPreferences_Entry<bool> Enabled;

		/// <summary>
		/// Clamped to 1-4 when a save without a stored crew size is resolved.
		/// </summary>
		public static MelonPreferences_Entry<int> DefaultCrewSize;

		/// <summary>
		/// Any value outside 1-4, including the default 0, leaves the override off.
		/// </summary>
		public static MelonPreferences_Entry<int> OverrideCrewSize;

		public static MelonPreferences_Entry<bool> DebugLog;

		/// <summary>
		/// Filled by Init with one entry per key of the defaults table.
		/// </summary>
		private static readonly Dictionary<ScaledSystem, SystemConfig> systems = new Dictionary<ScaledSystem, SystemConfig>();

		// Multiplier per crew member above one, with descriptions.
		private static readonly Dictionary<ScaledSystem, (float k, string text)> defaults = new Dictionary<ScaledSystem, (float, string)>
		{
			{ ScaledSystem.RankXp, (0.40f, "XP required per rank tier") },
			{ ScaledSystem.CustomerUnlocks, (0.40f, "Difficulty of unlocking new customers") },
			{ ScaledSystem.CartelInfluence, (0.28f, "Effort needed to reduce cartel influence in a region (also gates region unlocks)") },
			{ ScaledSystem.CartelQuota, (0.50f, "Cartel truce weekly product quota") },
			{ ScaledSystem.AmbushFrequency, (0.28f, "How often cartel activities/ambushes happen") },
			{ ScaledSystem.AmbushSize, (0.30f, "Number of goons per ambush (capped by spawn points and goon pool)") },
			{ ScaledSystem.PolicePressure, (0.25f, "Police intensity growth, patrol size and pursuit escalation speed") },
			{ ScaledSystem.DealVolume, (0.50f, "Customer deal opportunities per day") },
			{ ScaledSystem.Laundering, (0.75f, "Money laundering capacity per business") },
			{ ScaledSystem.SupplierLimits, (0.75f, "Supplier dead-drop credit limit") },
			{ ScaledSystem.Prices, (0.05f, "Purchase prices of properties, equipment, seeds, ingredients and vehicles") }
		};

		public static void Init()
		{
			var general = MelonPreferences.CreateCategory("CrewScaling", "Crew Scaling");
			Enabled = general.CreateEntry("Enabled", true, "Enabled", "Master switch. When false the mod changes nothing.");
			DefaultCrewSize = general.CreateEntry("DefaultCrewSize", 1, "Default crew size", "Crew size (1-4) given to any save that doesn't have one yet: new saves and saves from before the mod was installed. It is locked into the save the first time the host loads it. 1 = vanilla.");
			OverrideCrewSize = general.CreateEntry("OverrideCrewSize", 0, "Override crew size", "0 = off. 1-4 = when the host loads ANY save, overwrite that save's stored crew size with this value. Use it to change an existing save, then set it back to 0.");
			DebugLog = general.CreateEntry("DebugLog", false, "Debug logging", "Log the base and scaled value whenever a scaled system is evaluated (each distinct value is logged once).");

			var sys = MelonPreferences.CreateCategory("CrewScaling_Systems", "Crew Scaling - Systems");
			// Preference identifiers are built from the enum name, so renaming a ScaledSystem
			// member creates new entries and leaves the old stored values unused.
			foreach (var kv in defaults)
			{
				string name = kv.Key.ToString();
				systems[kv.Key] = new SystemConfig
				{
					Enabled = sys.CreateEntry(name + "_Enabled", true, name + " enabled", kv.Value.text),
					K = sys.CreateEntry(name + "_K", kv.Value.k, name + " coefficient",
						"multiplier = 1 + K * (CrewSize - 1). " + kv.Value.text)
				};
			}
		}

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException if Init has not run or the system has
		/// no defaults entry.
		/// </summary>
		public static SystemConfig Get(ScaledSystem system)
		{
			return systems[system];
		}
	}
}
