using ScheduleOne.Cartel;
using UnityEngine;

namespace CrewScaling
{
	// Two levers, different target:
	// - Frequency shortens the game's own cooldown rolls (CartelRegionActivities / CartelActivities.GetNewCooldown),
	//   so the cartel activities gated on them happen more often.
	// - Size multiplies the goon count of ambush spawns only. SpawnMultipleGoons() also serves other spawns, so it is
	//   only touched while an ambush is spawning; the spawn point array is padded so the larger count has room,
	//   and the goon pool still bounds what really spawns.
	// Conversions round to the nearest whole value.
	internal static class AmbushScaling
	{
		/// <summary>
		/// Upper bound on goons per ambush and the length the spawn point array is padded to.
		/// </summary>
		private const int MaxAmbushGoons = 6;

		internal static void Apply(HarmonyLib.Harmony h)
		{
			Patching.Postfix(h, HarmonyLib.AccessTools.Method(typeof(ScheduleOne.Cartel.CartelRegionActivities), "GetNewCooldown", new[] { typeof(ScheduleOne.Map.EMapRegion) }),
				typeof(AmbushScaling), nameof(RegionCooldown_Postfix));
			Patching.Postfix(h, HarmonyLib.AccessTools.Method(typeof(ScheduleOne.Cartel.CartelActivities), "GetNewCooldown", new System.Type[] { }),
				typeof(AmbushScaling), nameof(GlobalCooldown_Postfix));

			var spawnAmbush = HarmonyLib.AccessTools.Method(typeof(ScheduleOne.Cartel.Ambush), "SpawnAmbush");
			Patching.Prefix(h, spawnAmbush, typeof(AmbushScaling), nameof(SpawnAmbush_Prefix));
			Patching.Postfix(h, spawnAmbush, typeof(AmbushScaling), nameof(SpawnAmbush_Postfix));
			Patching.Prefix(h, HarmonyLib.AccessTools.Method(typeof(ScheduleOne.Cartel.GoonPool), "SpawnMultipleGoons"),
				typeof(AmbushScaling), nameof(SpawnMultipleGoons_Prefix));
		}

		private static int ScaleCooldown(int hours, string what)
		{
			if (!Crew.Active(ScaledSystem.AmbushFrequency)) return hours;
			// Dividing the cooldown by the multiplier makes activities that much more frequent; never below one hour.
			int cooldown = Mathf.Max(1, Mathf.RoundToInt(hours / Crew.Multiplier(ScaledSystem.AmbushFrequency)));
			Log.Scaled(ScaledSystem.AmbushFrequency, what + " cooldown (h)", hours, cooldown);
			return cooldown;
		}

		private static void RegionCooldown_Postfix(ref int __result)
		{
			__result = ScaleCooldown(__result, "regional activity");
		}

		private static void GlobalCooldown_Postfix(ref int __result)
		{
			__result = ScaleCooldown(__result, "global activity");
		}

		/// <summary>
		/// Lets SpawnMultipleGoons tell ambush spawns from other callers. Set by SpawnAmbush_Prefix
		/// and cleared by its postfix.
		/// </summary>
		private static bool inAmbushSpawn;

		/// <summary>
		/// __1 is SpawnAmbush's second argument by position. Replacing it through ref makes the
		/// original use the padded array.
		/// </summary>
		private static void SpawnAmbush_Prefix(ref Vector3[] __1)
		{
			if (!Crew.Active(ScaledSystem.AmbushSize) || __1 == null || __1.Length == 0) return;
			inAmbushSpawn = true;
			// The spawn count is limited by this array's length, so pad it first.
			if (__1.Length < MaxAmbushGoons)
			{
				var list = new System.Collections.Generic.List<Vector3>();
				for (int i = 0; i < __1.Length; i++) list.Add(__1[i]);
				// Place extra points around the existing ones and snap each onto the NavMesh,
				// falling back to the original point when no NavMesh position is near.
				int b = 0;
				while (list.Count < MaxAmbushGoons)
				{
					Vector3 basePos = __1[b++ % __1.Length];
					// Each added point is 1.5 m out at a further 137 degrees of rotation,
					// spreading them around the base points. NavMesh sampling searches 2 m on all
					// areas.
					Vector3 candidate = basePos + Quaternion.Euler(0f, 137f * list.Count, 0f) * Vector3.forward * 1.5f;
					list.Add(UnityEngine.AI.NavMesh.SamplePosition(candidate, out UnityEngine.AI.NavMeshHit hit, 2f, -1) ? hit.position : basePos);
				}
				__1 = list.ToArray();
			}
		}

		private static void SpawnAmbush_Postfix()
		{
			inAmbushSpawn = false;
		}

		private static void SpawnMultipleGoons_Prefix(ref int __1)
		{
			if (!inAmbushSpawn || !Crew.Active(ScaledSystem.AmbushSize)) return;
			// The lower clamp keeps at least the original count and the upper clamp caps it at
			// MaxAmbushGoons. Example: 3 goons at 1.3 is 3.9, rounded to 4.
			int boosted = Mathf.Clamp(Mathf.RoundToInt(__1 * Crew.Multiplier(ScaledSystem.AmbushSize)), __1, MaxAmbushGoons);
			Log.Scaled(ScaledSystem.AmbushSize, "ambush goons", __1, boosted);
			__1 = boosted;
		}
	}
}
