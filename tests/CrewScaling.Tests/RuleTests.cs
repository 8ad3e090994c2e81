/*
 * Checks the edge rules under the scaling. A crew size outside 1-4 is clamped and written back,
 * and a client reads a zero crew size as 1 and a zero multiplier as no change. A client never
 * scales the quota roll, and a negative K counts as zero. Cooldowns stay at least one hour, and
 * ambushes cap at six goons without touching other goon spawns. Tests that change a K restore its
 * default in finally.
 */
using System.Collections.Generic;
using ScheduleOne.Cartel;
using ScheduleOne.DevUtilities;
using ScheduleOne.Economy;
using ScheduleOne.Map;
using ScheduleOne.Variables;
using UnityEngine;
using Xunit;

namespace CrewScaling.Tests
{
	// The rules the jobs rest on.
	public class RuleTests
	{
		[Fact]
		public void OutOfRangeCrewSizeIsClampedAndWrittenBack()
		{
			Game.Load(0, new Dictionary<string, string> { [Crew.CrewSizeVar] = "9" });
			// A stored 9 becomes 4, and the save holds 4 too.
			Assert.Equal((4, 4f), (Crew.CrewSize, Game.Var(Crew.CrewSizeVar)));
			// Changed in the save during the session.
			NetworkSingleton<VariableDatabase>.Instance.SetVariableValue(Crew.CrewSizeVar, "-2");
			// A -2 written mid-session becomes 1 by the next frames.
			Host.Frames(10);
			Assert.Equal((1, 1f), (Crew.CrewSize, Game.Var(Crew.CrewSizeVar)));
		}

		[Fact]
		public void ClientReadsZeroAsOne()
		{
			var shared = new Dictionary<string, string> { [Crew.CrewSizeVar] = "3", ["crewscaling_m_supplierlimits"] = "0", ["crewscaling_m_cartelquota"] = "3000" };
			Game.Load(0, shared, server: false);
			Assert.Equal(3, Crew.CrewSize);
			// A Shared multiplier of "0" leaves the limit at 500.
			Assert.Equal(500, new Supplier { DeadDropLimit = 500 }.GetDeadDropLimit());
			// Only the host scales the quota roll.
			var deals = new CartelDealManager { ProductQuantityMin = 10, ProductQuantityMax = 20 };
			deals.StartDeal();
			Assert.InRange(deals.ActiveDealQuantity, 10, 20);
			shared[Crew.CrewSizeVar] = "0";
			Game.Load(0, shared, server: false);
			Assert.Equal(1, Crew.CrewSize);
		}

		[Fact]
		public void NegativeKCountsAsZero()
		{
			Game.Load(4);
			Config.Get(ScaledSystem.SupplierLimits).K.Value = -0.5f;
			try
			{
				Host.Frames(10);
				// A stored 1000 leaves the limit at 500, unchanged.
				Assert.Equal(1000, Game.Var("crewscaling_m_supplierlimits"));
				Assert.Equal(500, new Supplier { DeadDropLimit = 500 }.GetDeadDropLimit());
			}
			finally { Config.Get(ScaledSystem.SupplierLimits).K.Value = 0.75f; }
		}

		[Fact]
		public void CooldownNeverBelowOneHour()
		{
			Game.Load(4);
			Config.Get(ScaledSystem.AmbushFrequency).K.Value = 0.5f; // x2.5
			try { Assert.Equal(1, new CartelActivities { CooldownHours = 1 }.GetNewCooldown()); }
			finally { Config.Get(ScaledSystem.AmbushFrequency).K.Value = 0.28f; }
		}

		[Fact]
		public void AmbushGoonsCappedAtSixAndOtherSpawnsUntouched()
		{
			Game.Load(4); // AmbushSize x1.9
			var pool = new GoonPool { Available = 20 };
			var ambush = new Ambush { GoonCount = 4, Pool = pool };
			// 4 goons times 1.9 gives 7.6, capped at 6, while a direct pool call for 4 still gets
			// 4.
			Assert.Equal(6, ambush.SpawnAmbush(EMapRegion.Docks, new Vector3[4]).Count);
			Assert.Equal(4, pool.SpawnMultipleGoons(new Vector3(), 4).Count);
		}
	}
}
