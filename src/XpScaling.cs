using ScheduleOne.DevUtilities;
using ScheduleOne.Levelling;
using UnityEngine;

namespace CrewScaling
{
	// Scales the XP each rank tier needs. The save's total XP is kept against the multiplier it was earned
	// under (XpNormVar, in thousandths), so a change of multiplier rescales it and the rank stays put.
	internal static class XpScaling
	{
		private const ScaledSystem Sys = ScaledSystem.RankXp;

		internal static void Apply(HarmonyLib.Harmony h)
		{
			Patching.Postfix(h, HarmonyLib.AccessTools.Method(typeof(LevelManager), "GetXPForTier", new[] { typeof(ERank) }),
				typeof(XpScaling), nameof(GetXPForTier_Postfix));
		}

		private static void GetXPForTier_Postfix(ref int __result)
		{
			if (!Crew.Active(Sys)) return;
			int scaled = Mathf.RoundToInt(__result * Crew.Multiplier(Sys));
			Log.Scaled(Sys, "XP per tier", __result, scaled);
			__result = scaled;
		}

		// Host only. Example: 1000 XP recorded at 1000 (or 0, never recorded) becomes 1800 XP at 1800.
		internal static void NormalizeTotalXp()
		{
			LevelManager levels = NetworkSingleton<LevelManager>.Instance;
			if (levels == null) return;
			int recorded = Mathf.RoundToInt(Crew.ReadVar(Crew.XpNormVar));
			if (recorded <= 0) recorded = 1000;
			int current = Mathf.RoundToInt(Crew.Multiplier(Sys) * 1000f);
			if (current == recorded) return;
			int xp = Mathf.RoundToInt(levels.TotalXP * (float)current / recorded);
			Log.Scaled(Sys, "total XP", levels.TotalXP, xp);
			levels.TotalXP = xp;
			Crew.WriteVar(Crew.XpNormVar, current);
		}
	}
}
