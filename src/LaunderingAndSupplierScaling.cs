using System.Collections.Generic;
using ScheduleOne.Property;
using UnityEngine;

namespace CrewScaling
{
	// Supplier dead-drop credit is scaled by a postfix on the limit getter; each business's launder
	// capacity is recomputed from its cached vanilla value on every Crew tick.
	internal static class LaunderingAndSupplierScaling
	{
		internal static void Apply(HarmonyLib.Harmony h)
		{
			Patching.Postfix(h, HarmonyLib.AccessTools.Method(typeof(ScheduleOne.Economy.Supplier), "GetDeadDropLimit"),
				typeof(LaunderingAndSupplierScaling), nameof(GetDeadDropLimit_Postfix));
		}

		/// <summary>
		/// Applied on every call to the returned value, with nothing stored, so there is nothing to
		/// restore when scaling stops.
		/// </summary>
		private static void GetDeadDropLimit_Postfix(ref float __result)
		{
			if (!Crew.Active(ScaledSystem.SupplierLimits)) return;
			float scaled = __result * Crew.Multiplier(ScaledSystem.SupplierLimits);
			Log.Scaled(ScaledSystem.SupplierLimits, "supplier dead-drop credit", Mathf.RoundToInt(__result), Mathf.RoundToInt(scaled));
			__result = scaled;
		}

		// Keyed by business instance id.
		private static readonly Dictionary<int, float> vanillaCapacity = new Dictionary<int, float>();

		internal static void RefreshLaunderCapacity()
		{
			float m = Crew.Multiplier(ScaledSystem.Laundering);
			foreach (Business business in Business.Businesses)
			{
				if (business == null) continue;
				int id = business.GetInstanceID();
				float v;
				if (!vanillaCapacity.TryGetValue(id, out v))
				{
					// A business never seen while scaled is still vanilla, so it is not cached.
					if (m == 1f) continue;
					v = business.LaunderCapacity; // first sighting while scaled: still the vanilla value
					vanillaCapacity[id] = v;
				}
				// Always computed from the cached vanilla value, never from the current one, so
				// repeated ticks don't compound. Example: 10000 at 1.75 gives 17500.
				float scaled = m == 1f ? v : Mathf.Round(v * m);
				// Written only on change, so a steady value causes no writes or logs.
				if (business.LaunderCapacity != scaled)
				{
					if (Log.On) Log.Scaled(ScaledSystem.Laundering, "launder capacity " + business.PropertyName, v, scaled);
					business.LaunderCapacity = scaled;
				}
			}
		}

		// Leaving a session writes the cached values back and drops them; business objects are rebuilt on the next load.
		internal static void ResetSession()
		{
			float v;
			foreach (Business business in Business.Businesses)
			{
				if (business != null && vanillaCapacity.TryGetValue(business.GetInstanceID(), out v)) business.LaunderCapacity = v;
			}
			vanillaCapacity.Clear();
		}
	}
}
