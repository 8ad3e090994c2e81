using ScheduleOne.Law;
using ScheduleOne.PlayerScripts;
using UnityEngine;

namespace CrewScaling
{
	// Three levers: law intensity grows m times as fast, patrols send m times the officers (the station
	// still bounds them) and each pursuit level escalates after 1/m of its time.
	internal static class PoliceScaling
	{
		private const ScaledSystem Sys = ScaledSystem.PolicePressure;

		internal static void Apply(HarmonyLib.Harmony h)
		{
			Patching.Prefix(h, HarmonyLib.AccessTools.Method(typeof(LawController), "ChangeInternalIntensity"),
				typeof(PoliceScaling), nameof(ChangeInternalIntensity_Prefix));
			Patching.Prefix(h, HarmonyLib.AccessTools.Method(typeof(PoliceStation), "StartPatrol"),
				typeof(PoliceScaling), nameof(StartPatrol_Prefix));
			Patching.Postfix(h, HarmonyLib.AccessTools.Method(typeof(PlayerCrimeData), "GetEscalationTime"),
				typeof(PoliceScaling), nameof(GetEscalationTime_Postfix));
		}

		// Decreases stay vanilla.
		private static void ChangeInternalIntensity_Prefix(ref float __0)
		{
			if (__0 <= 0f || !Crew.Active(Sys)) return;
			float scaled = __0 * Crew.Multiplier(Sys);
			Log.Scaled(Sys, "intensity increase", __0, scaled);
			__0 = scaled;
		}

		// Example: 2 officers at 1.5 is 3. The multiplier is never below 1, so never fewer than vanilla.
		private static void StartPatrol_Prefix(ref int __0)
		{
			if (!Crew.Active(Sys)) return;
			int scaled = Mathf.RoundToInt(__0 * Crew.Multiplier(Sys));
			Log.Scaled(Sys, "patrol officers", __0, scaled);
			__0 = scaled;
		}

		private static void GetEscalationTime_Postfix(ref float __result)
		{
			if (!Crew.Active(Sys)) return;
			float scaled = __result / Crew.Multiplier(Sys);
			Log.Scaled(Sys, "pursuit escalation time (s)", __result, scaled);
			__result = scaled;
		}
	}
}
