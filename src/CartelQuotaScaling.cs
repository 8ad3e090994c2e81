using ScheduleOne.Cartel;
using UnityEngine;

namespace CrewScaling
{
	// Scales the product quantity range the cartel truce deal rolls from. The range is scaled just before
	// a deal starts and restored to vanilla right after, so only the roll sees the scaled values.
	internal static class CartelQuotaScaling
	{
		private const ScaledSystem Sys = ScaledSystem.CartelQuota;

		/// <summary>
		/// Captured once on the first scaled deal and reused for every later deal in the process.
		/// </summary>
		private static int? vanillaMin;
		private static int? vanillaMax;

		internal static void Apply(HarmonyLib.Harmony h)
		{
			var start = HarmonyLib.AccessTools.Method(typeof(ScheduleOne.Cartel.CartelDealManager), "StartDeal");
			Patching.Prefix(h, start, typeof(CartelQuotaScaling), nameof(StartDeal_Prefix));
			// Restore the vanilla range once the deal has rolled its quantity.
			Patching.Postfix(h, start, typeof(CartelQuotaScaling), nameof(StartDeal_Postfix));
		}

		private static void StartDeal_Prefix(CartelDealManager __instance)
		{
			// Only the host rewrites the range. Clients leave it untouched.
			if (!Crew.Active(Sys) || !Crew.IsHost) return;

			if (!vanillaMin.HasValue)
			{
				vanillaMin = __instance.ProductQuantityMin;
				vanillaMax = __instance.ProductQuantityMax;
			}
			float m = Crew.Multiplier(Sys);
			// Example: a 10-20 range at multiplier 1.5 becomes 15-30.
			__instance.ProductQuantityMin = Mathf.RoundToInt(vanillaMin.Value * m);
			__instance.ProductQuantityMax = Mathf.RoundToInt(vanillaMax.Value * m);
			Log.Scaled(Sys, "quota range", $"{vanillaMin}-{vanillaMax}", $"{__instance.ProductQuantityMin}-{__instance.ProductQuantityMax}");
		}

		private static void StartDeal_Postfix(CartelDealManager __instance)
		{
			// Once captured, every deal is followed by a restore, even when the prefix skipped
			// scaling.
			if (!vanillaMin.HasValue) return; // only ever set by the prefix
			__instance.ProductQuantityMin = vanillaMin.Value;
			__instance.ProductQuantityMax = vanillaMax.Value;
		}
	}
}
