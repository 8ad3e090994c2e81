using System.Collections.Generic;
using ScheduleOne.ItemFramework;
using ScheduleOne.Property;
using ScheduleOne.Vehicles;
using UnityEngine;

namespace CrewScaling
{
	// Purchase prices are plain fields in the game: each is recomputed from its cached vanilla value on every
	// Crew tick, and written back to vanilla on leaving a game. Item definitions cover equipment, seeds and
	// ingredients.
	internal static class PriceScaling
	{
		private const ScaledSystem Sys = ScaledSystem.Prices;

		/// <summary>
		/// The vanilla price, plus how to write it back. Keyed by instance id.
		/// </summary>
		private sealed class Vanilla
		{
			public float Price;
			public System.Action<float> Set;
		}

		private static readonly Dictionary<int, Vanilla> vanilla = new Dictionary<int, Vanilla>();

		internal static void Apply(HarmonyLib.Harmony h)
		{
			// No patch: the game stores its purchase prices, so RefreshFieldPrices() sets them each Crew tick.
		}

		internal static void RefreshFieldPrices()
		{
			float m = Crew.Multiplier(Sys);
			foreach (Property p in Property.Properties)
				if (p != null) Refresh(p, "property ", p.PropertyName, p.Price, x => p.Price = x, m);
			foreach (StorableItemDefinition d in StorableItemDefinition.Definitions)
				if (d != null) Refresh(d, "item ", d.Name, d.BasePurchasePrice, x => d.BasePurchasePrice = x, m);
			foreach (LandVehicle v in LandVehicle.Vehicles)
				if (v != null) Refresh(v, "vehicle ", v.VehicleName, v.VehiclePrice, x => v.VehiclePrice = x, m);
		}

		private static void Refresh(Object holder, string kind, string name, float current, System.Action<float> set, float m)
		{
			int id = holder.GetInstanceID();
			Vanilla v;
			if (!vanilla.TryGetValue(id, out v))
			{
				// A price never seen while scaled is still vanilla, so it is not cached.
				if (m == 1f) return;
				v = new Vanilla { Price = current, Set = set };
				vanilla[id] = v;
			}
			// From the cached vanilla value, never the current one, so repeated ticks don't compound.
			// Example: 20 at 1.15 gives 23.
			float scaled = m == 1f ? v.Price : Mathf.Round(v.Price * m);
			if (current != scaled)
			{
				if (Log.On) Log.Scaled(Sys, kind + name + " price", v.Price, scaled);
				set(scaled);
			}
		}

		// Item definitions outlive a session, so every cached price is written back before the cache is dropped.
		internal static void ResetSession()
		{
			foreach (Vanilla v in vanilla.Values) v.Set(v.Price);
			vanilla.Clear();
		}
	}
}
