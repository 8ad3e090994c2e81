using System;
using System.Collections.Generic;
using System.Globalization;
using FishNet;
using ScheduleOne.DevUtilities;
using ScheduleOne.Persistence;
using ScheduleOne.Variables;
using UnityEngine;

namespace CrewScaling
{
	/// <summary>
	/// The host decides the crew size and multipliers and writes them to shared save variables.
	/// Clients only read them.
	/// </summary>
	public static class Crew
	{
		// Crew size is stored in the save as a plain variable, so it is locked into the save once chosen and survives restarts.
		public const string CrewSizeVar = "crewscaling_crewsize";
		public const string XpNormVar = "crewscaling_xpnorm";
		/// <summary>
		/// Registered non-persistent, so they are never saved and the host rewrites them each
		/// session.
		/// </summary>
		private const string MultVarPrefix = "crewscaling_m_"; // + ScaledSystem name, lower case

		public const int MinCrew = 1;
		public const int MaxCrew = 4;

		public static int CrewSize { get; private set; } = MinCrew;

		private static readonly ScaledSystem[] AllSystems = (ScaledSystem[])Enum.GetValues(typeof(ScaledSystem));
		private static readonly Dictionary<ScaledSystem, int> syncedMultiplier = new Dictionary<ScaledSystem, int>();
		/// <summary>
		/// Cleared on leaving a game so the host resolves the crew size again for the next save it
		/// loads.
		/// </summary>
		private static bool resolvedThisSession;
		private static float nextPoll;
		private static bool fieldRefreshErrorLogged;

		private static string MultVar(ScaledSystem s)
		{
			return MultVarPrefix + s.ToString().ToLowerInvariant();
		}

		public static bool IsHost
		{
			get { return InstanceFinder.IsServer; }
		}

		// Multiplier is 1 in singleplayer regardless of config. Host computes it; clients read the synced value.
		public static float Multiplier(ScaledSystem system)
		{
			// Host multipliers are kept in thousandths. Example: K 0.40 with crew 3 gives 1.8,
			// stored as 1800 and read back as 1.8f.
			if (CrewSize <= MinCrew || !Config.Enabled.Value) return 1f;
			if (IsHost) return HostMultiplierMilli(system) / 1000f;
			int milli;
			// 0 means the host has not written this value yet, so it counts as 1 rather than
			// zeroing the system.
			return syncedMultiplier.TryGetValue(system, out milli) && milli > 0 ? milli / 1000f : 1f;
		}

		private static int HostMultiplierMilli(ScaledSystem system)
		{
			if (CrewSize <= MinCrew) return 1000;
			var cfg = Config.Get(system);
			if (!cfg.Enabled.Value) return 1000;
			// A negative K counts as 0, so the multiplier never drops below 1. Example: K 0.28
			// with crew 4 gives 1.84, i.e. 1840.
			return Mathf.RoundToInt((1f + Mathf.Max(0f, cfg.K.Value) * (CrewSize - 1)) * 1000f);
		}

		public static bool Active(ScaledSystem system)
		{
			// Exact comparison holds because 1000 / 1000f is exactly 1f.
			return Multiplier(system) != 1f;
		}

		internal static void RegisterVariables(VariableDatabase db)
		{
			Register(db, CrewSizeVar, persistent: true);
			Register(db, XpNormVar, persistent: true);
			foreach (ScaledSystem s in AllSystems) Register(db, MultVar(s), persistent: false);
		}

		private static void Register(VariableDatabase db, string name, bool persistent)
		{
			if (db.VariableDict.ContainsKey(name)) return;
			// Created right after the database's Awake; shared so clients receive the host's values.
			db.CreateVariable(name, VariableDatabase.EVariableType.Number, "0", persistent,
				ScheduleOne.Variables.EVariableMode.Global, null,
				EVariableReplicationMode.Shared);
		}

		internal static float ReadVar(string name)
		{
			VariableDatabase db = NetworkSingleton<VariableDatabase>.Instance;
			if (db == null || !db.VariableDict.ContainsKey(name)) return 0f;
			var n = db.VariableDict[name] as NumberVariable;
			return n != null ? n.Value : 0f;
		}

		internal static void WriteVar(string name, float value)
		{
			VariableDatabase db = NetworkSingleton<VariableDatabase>.Instance;
			if (db == null) return;
			// Variables hold whole numbers only, which is why multipliers travel as thousandths.
			db.SetVariableValue(name, Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture), true);
		}

		internal static void Update()
		{
			// Unscaled time, so polling continues when the game's time scale is 0.
			if (Time.unscaledTime < nextPoll) return;
			nextPoll = Time.unscaledTime + 0.5f;

			LoadManager load = Singleton<LoadManager>.Instance;
			// Outside a loaded, non-tutorial game everything reverts to vanilla every poll.
			if (load == null || !load.IsGameLoaded || GameManager.IS_TUTORIAL || NetworkSingleton<VariableDatabase>.Instance == null)
			{
				if (resolvedThisSession || CrewSize != MinCrew) Log.Info("Left game session; crew scaling inactive.");
				resolvedThisSession = false;
				CrewSize = MinCrew;
				syncedMultiplier.Clear();
				// Restore the vanilla values captured during a session, so the next session starts from them.
				LaunderingAndSupplierScaling.ResetSession();
				PriceScaling.ResetSession();
				DealVolumeScaling.RestoreAll();
				return;
			}

			// Only the host resolves, once per session. Clients never choose a crew size.
			if (IsHost && !resolvedThisSession)
			{
				resolvedThisSession = true;
				ResolveForLoadedSave();
			}

			// Crew size always follows the value stored in the save.
			int stored = Mathf.RoundToInt(ReadVar(CrewSizeVar));
			if (IsHost && stored != Mathf.Clamp(stored, MinCrew, MaxCrew))
			{
				// An out-of-range value: write the clamped value back into the save.
				stored = Mathf.Clamp(stored, MinCrew, MaxCrew);
				WriteVar(CrewSizeVar, stored);
			}
			// Clients clamp locally without writing. A stored 0 (never set) becomes 1.
			int size = stored >= MinCrew ? Mathf.Min(stored, MaxCrew) : MinCrew;

			if (size != CrewSize)
			{
				CrewSize = size;
				Log.Info($"Crew size is now {CrewSize} ({(IsHost ? "host" : "received from host")}).");
				// ResolveForLoadedSave already sets CrewSize, so this only runs on a later change
				// such as a clamp, not a second time on load.
				if (IsHost) XpScaling.NormalizeTotalXp();
			}

			// Runs after the crew size is settled so the written multipliers match it.
			SyncMultipliers();

			try
			{
				LaunderingAndSupplierScaling.RefreshLaunderCapacity();
				PriceScaling.RefreshFieldPrices();
				DealVolumeScaling.Refresh();
			}
			catch (Exception ex)
			{
				// A change in the game's internals can make one field refresh throw every 0.5s forever;
				// log once instead of flooding.
				if (!fieldRefreshErrorLogged) Log.Error("Refreshing scaled world values failed: " + ex);
				fieldRefreshErrorLogged = true;
			}
		}

		/// <summary>
		/// The host writes only values that differ, so unchanged multipliers are not set again
		/// every poll.
		/// </summary>
		private static void SyncMultipliers()
		{
			foreach (ScaledSystem s in AllSystems)
			{
				if (IsHost)
				{
					int milli = HostMultiplierMilli(s);
					if (Mathf.RoundToInt(ReadVar(MultVar(s))) != milli) WriteVar(MultVar(s), milli);
				}
				else
				{
					syncedMultiplier[s] = Mathf.RoundToInt(ReadVar(MultVar(s)));
				}
			}
		}

		// How the host decides the crew size for the save it just loaded.
		private static void ResolveForLoadedSave()
		{
			int stored = Mathf.RoundToInt(ReadVar(CrewSizeVar));
			int chosen;
			string source;
			int ovr = Config.OverrideCrewSize.Value;
			if (ovr >= MinCrew && ovr <= MaxCrew)
			{
				chosen = ovr;
				source = "OverrideCrewSize";
			}
			else if (stored >= MinCrew)
			{
				chosen = Mathf.Min(stored, MaxCrew);
				source = "stored in save";
			}
			else
			{
				chosen = Mathf.Clamp(Config.DefaultCrewSize.Value, MinCrew, MaxCrew);
				source = "save had no crew size; using DefaultCrewSize";
			}

			// Without the variable the crew size can't be stored, so scaling stays off.
			if (!NetworkSingleton<VariableDatabase>.Instance.VariableDict.ContainsKey(CrewSizeVar))
			{
				Log.Error("Crew size variable is missing - crew size can't be stored in this save, so scaling is OFF. Please report this.");
				return;
			}

			// Example: stored 0 and DefaultCrewSize 3 writes 3, which later loads then read as
			// stored.
			if (chosen != stored) WriteVar(CrewSizeVar, chosen);
			Log.Info($"Loaded save crew size = {chosen} ({source}).");
			CrewSize = chosen;
			XpScaling.NormalizeTotalXp();
		}
	}
}
