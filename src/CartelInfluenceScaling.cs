using ScheduleOne.Cartel;
using ScheduleOne.Map;

namespace CrewScaling
{
	// ChangeInfluence is a server RPC, so its body runs in the generated logic method on the host. Reductions
	// are divided by the multiplier, so pushing the cartel out of a region takes m times the effort.
	internal static class CartelInfluenceScaling
	{
		private const ScaledSystem Sys = ScaledSystem.CartelInfluence;

		internal static void Apply(HarmonyLib.Harmony h)
		{
			var logic = Patching.FindRpcLogic(typeof(CartelInfluence), "ChangeInfluence", typeof(EMapRegion), typeof(float));
			Patching.Prefix(h, logic, typeof(CartelInfluenceScaling), nameof(ChangeInfluence_Prefix));
		}

		/// <summary>
		/// __1 is the change in influence. Increases stay vanilla.
		/// </summary>
		private static void ChangeInfluence_Prefix(ref float __1)
		{
			if (__1 >= 0f || !Crew.Active(Sys) || !Crew.IsHost) return;
			float scaled = __1 / Crew.Multiplier(Sys);
			Log.Scaled(Sys, "influence reduction", __1, scaled);
			__1 = scaled;
		}
	}
}
