using System.Collections.Generic;
using ScheduleOne.Economy;
using UnityEngine;

namespace CrewScaling
{
	// "More customer deal opportunities": scales each customer's weekly order count and weekly spend range.
	//
	// Values are recomputed from their cached vanilla baselines on each refresh (and restored to vanilla when
	// scaling goes inactive), so the result stays deterministic and reversible. The vanilla values are cached
	// per CustomerData instance ID.
	internal static class DealVolumeScaling
	{
		private const ScaledSystem Sys = ScaledSystem.DealVolume;

		/// <summary>
		/// The vanilla values, plus the instance they were read from so they can be written back.
		/// </summary>
		private sealed class Vanilla
		{
			public CustomerData Data;
			public float MinSpend;
			public float MaxSpend;
			public int MinOrders;
			public int MaxOrders;
		}

		private static readonly Dictionary<int, Vanilla> vanilla = new Dictionary<int, Vanilla>();
		private static float appliedMultiplier = 1f;

		internal static void Apply(HarmonyLib.Harmony h)
		{
			// No patch: driven each Crew tick by Refresh(), which also restores when scaling goes inactive.
		}

		internal static void Refresh()
		{
			float m = Crew.Multiplier(Sys);
			// Already vanilla and still unscaled, so walking the customers is skipped.
			if (m == 1f && appliedMultiplier == 1f) return; // nothing changed since last restore

			foreach (Customer c in Customers())
			{
				CustomerData d = c != null ? c.CustomerData : null;
				if (d == null) continue;
				int key = d.GetInstanceID();
				Vanilla v;
				// The first sighting reads the current values as vanilla. These are unscaled
				// because Set only ever runs on cached entries.
				if (!vanilla.TryGetValue(key, out v))
				{
					v = new Vanilla { Data = d, MinSpend = d.MinWeeklySpend, MaxSpend = d.MaxWeeklySpend, MinOrders = d.MinOrdersPerWeek, MaxOrders = d.MaxOrdersPerWeek };
					vanilla[key] = v;
				}
				Set(v, m);
			}

			// Logged as 1 -> m because this is a single shared factor, not a per-customer value.
			if (appliedMultiplier != m && Log.On) Log.Scaled(Sys, "customer orders/week and weekly spend multiplier", 1, m);
			appliedMultiplier = m;
		}

		// Called on leaving a game session (see Crew.Update): puts every cached customer back to vanilla.
		internal static void RestoreAll()
		{
			if (appliedMultiplier == 1f) return;
			foreach (Vanilla v in vanilla.Values)
			{
				if (v.Data != null) Set(v, 1f);
			}
			appliedMultiplier = 1f;
		}

		private static void Set(Vanilla v, float m)
		{
			CustomerData d = v.Data;
			d.MinWeeklySpend = v.MinSpend * m;
			d.MaxWeeklySpend = v.MaxSpend * m;
			// Capped at 7 orders per week.
			d.MinOrdersPerWeek = m == 1f ? v.MinOrders : Mathf.Min(7, Mathf.RoundToInt(v.MinOrders * m));
			d.MaxOrdersPerWeek = m == 1f ? v.MaxOrders : Mathf.Min(7, Mathf.RoundToInt(v.MaxOrders * m));
		}

		private static IEnumerable<Customer> Customers()
		{
			// Locked customers are included so they already carry scaled values once unlocked.
			List<Customer>[] lists = { Customer.UnlockedCustomers, Customer.LockedCustomers };
			foreach (List<Customer> list in lists)
			{
				if (list == null) continue;
				for (int i = 0; i < list.Count; i++) yield return list[i];
			}
		}
	}
}
