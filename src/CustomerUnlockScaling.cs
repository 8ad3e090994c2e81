using ScheduleOne.Economy;

namespace CrewScaling
{
	// A locked customer is won over by accepting a free sample; dividing that chance by the multiplier
	// makes unlocking customers m times harder.
	internal static class CustomerUnlockScaling
	{
		private const ScaledSystem Sys = ScaledSystem.CustomerUnlocks;

		internal static void Apply(HarmonyLib.Harmony h)
		{
			Patching.Postfix(h, HarmonyLib.AccessTools.Method(typeof(Customer), "GetSampleSuccess"),
				typeof(CustomerUnlockScaling), nameof(GetSampleSuccess_Postfix));
		}

		private static void GetSampleSuccess_Postfix(ref float __result)
		{
			if (!Crew.Active(Sys)) return;
			float scaled = __result / Crew.Multiplier(Sys);
			Log.Scaled(Sys, "sample success chance", __result, scaled);
			__result = scaled;
		}
	}
}
