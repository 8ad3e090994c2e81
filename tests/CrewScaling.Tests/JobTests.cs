/*
 * Runs one xUnit test for each scaling job against the stubbed game. Each test starts with
 * Game.Load at a chosen crew size, where 0 leaves the size to the stored value or DefaultCrewSize,
 * as HostResolvesCrewSizeOnLoad shows. It then calls the game methods the mod patches, so each
 * assertion pins a scaled result for that crew size. Host.Frames gives the mod's per-frame work a
 * chance to run, Host.LeaveGame checks the return to vanilla, and Game.Log captures the mod's
 * output for text checks.
 */
using System.Collections.Generic;
using System.Reflection;
using ScheduleOne.Cartel;
using ScheduleOne.Economy;
using ScheduleOne.ItemFramework;
using ScheduleOne.Law;
using ScheduleOne.Levelling;
using ScheduleOne.Map;
using ScheduleOne.PlayerScripts;
using ScheduleOne.Property;
using ScheduleOne.Variables;
using ScheduleOne.Vehicles;
using UnityEngine;
using Xunit;

namespace CrewScaling.Tests
{
	// One test a job of shared/JOBS.md, in its order.
	public class JobTests
	{
		[Fact]
		public void LoadingPatchesEverySystem()
		{
			Game.Load(1);
			// The initialisation log carries the version line and the count of all 15 patches.
			Assert.Contains("CrewScaling 1.0.0 (Mono).", Game.InitLog);
			Assert.Contains("All 15 patches applied.", Game.InitLog);
		}

		/// <summary>
		/// Two RpcLogic methods share the prefix and the (int) parameter, so a lookup by prefix
		/// cannot pick one.
		/// </summary>
		private class TwoRpcs
		{
			public void RpcLogic___Change_1(int a) { }
			public void RpcLogic___Change_2(int a) { }
		}

		[Fact]
		public void MissingGameMemberIsCountedAndDisablesOnlyItsPart()
		{
			// The counters carry over between tests, so the checks below compare differences.
			int failed = Patching.Failed, applied = Patching.Applied;
			string log = Game.Log(() =>
			{
				// A null target gives one failed patch, logged with '.' where the target's name
				// would be.
				Patching.Prefix(Host.Mod.HarmonyInstance, null, typeof(PoliceScaling), "StartPatrol_Prefix");
				// Require on null throws with the member's name, and ApplySystem logs it and
				// disables only that system.
				Patching.ApplySystem("Gone", () => Patching.Require<MethodInfo>(null, "Gone.Method"));
				Patching.ApplySystem("NoRpc", () => Patching.FindRpcLogic(typeof(CartelInfluence), "Vanished"));
				Patching.ApplySystem("TwoRpcs", () => Patching.FindRpcLogic(typeof(TwoRpcs), "Change", typeof(int)));
			});
			// Four failures and no new applied patch: one prefix and three systems.
			Assert.Equal(failed + 4, Patching.Failed);
			Assert.Equal(applied, Patching.Applied);
			Assert.Contains("PoliceScaling.StartPatrol_Prefix -> . FAILED", log);
			Assert.Contains("System Gone could not be patched and is disabled: Game member not found: Gone.Method", log);
			Assert.Contains("found 0", log);
			Assert.Contains("found 2", log);
			Game.Load(3);
			// The mod's own patrol patch still works after those failures, turning 2 officers into
			// 3 at crew size 3.
			Assert.Equal(3, new PoliceStation { OfficerCount = 6 }.StartPatrol(2));
		}

		[Fact]
		public void SettingsFileAndEntriesChangeWhatTheGameGets()
		{
			Game.Load(0);
			Assert.Equal(3, Crew.CrewSize); // DefaultCrewSize from the file
			// The game's vanilla range, which CartelQuotaScaling caches for the process.
			var deals = new CartelDealManager { ProductQuantityMin = 10, ProductQuantityMax = 20 };
			deals.StartDeal();
			// At crew size 3 the range 10-20 becomes 30-60, three times vanilla.
			Assert.InRange(deals.ActiveDealQuantity, 30, 60); // CartelQuota_K 1.0 from the file
			// Turning one system off gives the vanilla roll on the next call, without a reload.
			Config.Get(ScaledSystem.CartelQuota).Enabled.Value = false;
			deals.StartDeal();
			Assert.InRange(deals.ActiveDealQuantity, 10, 20);
			Config.Get(ScaledSystem.CartelQuota).Enabled.Value = true;
			// The master switch off also gives the vanilla roll.
			Config.Enabled.Value = false;
			deals.StartDeal();
			Assert.InRange(deals.ActiveDealQuantity, 10, 20);
		}

		[Fact]
		public void CrewSizeVariablesAreRegistered()
		{
			VariableDatabase db = Game.Load(2);
			// Crew size and the XP variable are persistent, so they go into the save; the prices
			// variable is Shared and not persistent, so it reaches clients but not the save.
			Assert.True(db.VariableDict[Crew.CrewSizeVar].Persistent);
			Assert.True(db.VariableDict[Crew.XpNormVar].Persistent);
			BaseVariable m = db.VariableDict["crewscaling_m_prices"];
			Assert.False(m.Persistent);
			Assert.Equal(EVariableReplicationMode.Shared, m.ReplicationMode);
			Assert.Equal(2, Game.Var(Crew.CrewSizeVar));
		}

		[Theory]
		[InlineData(4, "2", 4)] // the override wins and is written into the save
		[InlineData(0, "2", 2)] // else the stored value
		[InlineData(0, "0", 3)] // else DefaultCrewSize (3 in the tests' settings file)
		public void HostResolvesCrewSizeOnLoad(int overrideSize, string stored, int expected)
		{
			Game.Load(overrideSize, new Dictionary<string, string> { [Crew.CrewSizeVar] = stored });
			Assert.Equal(expected, Crew.CrewSize);
			Assert.Equal(expected, Game.Var(Crew.CrewSizeVar));
			// A second load with no override reads back the value the first load wrote.
			Game.Load(0, new Dictionary<string, string> { [Crew.CrewSizeVar] = expected.ToString() });
			Assert.Equal(expected, Crew.CrewSize);
		}

		[Fact]
		public void ClientFollowsHostMultipliers()
		{
			VariableDatabase host = Game.Load(3);
			// At crew size 3 the host's prices variable reads 1100.
			Assert.Equal(1100, Game.Var("crewscaling_m_prices"));
			Dictionary<string, string> shared = Host.Values(host, v => v.ReplicationMode == EVariableReplicationMode.Shared);
			// The client gets only the host's Shared values and no override, yet it ends at crew
			// size 3 with the limit 500 raised to 1250.
			Game.Load(0, shared, server: false);
			Assert.Equal(3, Crew.CrewSize);
			Assert.Equal(1250, new Supplier { DeadDropLimit = 500 }.GetDeadDropLimit());
		}

		[Fact]
		public void LeavingGameRevertsToVanilla()
		{
			Game.Load(4);
			var business = new Business { PropertyName = "Laundromat", Price = 4000, LaunderCapacity = 2000 };
			Business.Businesses.Add(business);
			Property.Properties.Add(business);
			var data = new CustomerData { MinWeeklySpend = 200, MaxWeeklySpend = 500, MinOrdersPerWeek = 1, MaxOrdersPerWeek = 2 };
			Customer.UnlockedCustomers.Add(new Customer { CustomerData = data });
			// Laundering capacity is scaled over frames: at crew size 4, 2000 becomes 6500.
			Host.Frames(10);
			Assert.Equal(6500, business.LaunderCapacity);
			// Leaving drops the crew size to 1 and restores capacity, price and the customer's
			// ranges.
			Host.LeaveGame();
			Assert.Equal(1, Crew.CrewSize);
			Assert.Equal(2000, business.LaunderCapacity);
			Assert.Equal(4000, business.Price);
			Assert.Equal((200f, 500f, 1, 2), (data.MinWeeklySpend, data.MaxWeeklySpend, data.MinOrdersPerWeek, data.MaxOrdersPerWeek));
		}

		[Fact]
		public void RankXpScalesAndTotalXpKeepsRank()
		{
			var levels = new LevelManager { XPPerTier = 200, TotalXP = 3100 };
			// The rank and tier at 3100 XP with 200 per tier, taken before any scaling.
			levels.GetRankAndTier(out ERank rank, out int tier);
			VariableDatabase db = Game.Load(1, levels: levels);
			Dictionary<string, string> save = Host.Values(db, v => v.Persistent);
			// The save from a crew-size-1 load is loaded again at crew size 3.
			db = Game.Load(3, save, levels: levels);
			// Tier cost 200 becomes 360 and total XP 3100 becomes 5580, both times 1.8, so the
			// rank and tier stay the same.
			Assert.Equal(360, levels.GetXPForTier(ERank.Street_Rat));
			Assert.Equal(5580, levels.TotalXP);
			Assert.Equal(1800, Game.Var(Crew.XpNormVar));
			levels.GetRankAndTier(out ERank scaledRank, out int scaledTier);
			Assert.Equal((rank, tier), (scaledRank, scaledTier));
			Game.Load(1, Host.Values(db, v => v.Persistent), levels: levels);
			// Going back to crew size 1 returns the total to 3100.
			Assert.Equal(3100, levels.TotalXP);
		}

		[Fact]
		public void LockedCustomerIsHarderToWinOver()
		{
			Game.Load(3);
			var customer = new Customer { SampleAppeal = 0.9f };
			Customer.LockedCustomers.Add(customer);
			// At crew size 3 an appeal of 0.9 becomes 0.5, so a roll of 0.6 fails because 0.6 >=
			// 0.5.
			Assert.Equal(0.5f, customer.GetSampleSuccess(), 4);
			Assert.False(customer.GiveSample(0.6f));
		}

		[Fact]
		public void ReducingCartelInfluenceTakesMoreEffort()
		{
			Game.Load(4);
			var influence = new CartelInfluence();
			influence.Influence[EMapRegion.Westville] = 0.5f;
			influence.Influence[EMapRegion.Docks] = 0.5f;
			// At crew size 4 a decrease of 0.184 takes off only 0.1 (0.5 to 0.4), while the
			// increase of 0.1 applies in full and Docks is untouched.
			influence.ChangeInfluence(EMapRegion.Westville, -0.184f);
			Assert.Equal(0.4f, influence.Influence[EMapRegion.Westville], 4);
			influence.ChangeInfluence(EMapRegion.Westville, 0.1f);
			Assert.Equal(0.5f, influence.Influence[EMapRegion.Westville], 4);
			Assert.Equal(0.5f, influence.Influence[EMapRegion.Docks]);
		}

		[Fact]
		public void CartelQuotaRangeIsScaledForTheRollOnly()
		{
			Game.Load(2); // CartelQuota_K 1.0: x2
			var deals = new CartelDealManager { ProductQuantityMin = 10, ProductQuantityMax = 20 };
			deals.StartDeal();
			// At crew size 2 the roll lands in 20-40, yet Min and Max read 10 and 20 afterwards,
			// so they are widened only for the roll.
			Assert.InRange(deals.ActiveDealQuantity, 20, 40);
			Assert.Equal((10, 20), (deals.ProductQuantityMin, deals.ProductQuantityMax));
		}

		[Fact]
		public void AmbushCooldownsAreShorter()
		{
			Game.Load(3);
			// At crew size 3 the cooldowns of 24 h and 48 h become 15 h and 31 h.
			Assert.Equal(15, new CartelRegionActivities { CooldownHours = 24 }.GetNewCooldown(EMapRegion.Docks));
			Assert.Equal(31, new CartelActivities { CooldownHours = 48 }.GetNewCooldown());
		}

		[Fact]
		public void AmbushSpawnsMoreGoonsOnMorePoints()
		{
			Game.Load(3);
			var ambush = new Ambush { GoonCount = 3, Pool = new GoonPool { Available = 10 } };
			List<CartelGoon> goons = ambush.SpawnAmbush(EMapRegion.Docks, new[] { new Vector3(0, 0, 0), new Vector3(9, 0, 0), new Vector3(0, 0, 9) });
			// Three goons on three points become five goons, each at a different position, so
			// positions beyond the three given are used.
			Assert.Equal(5, goons.Count);
			Assert.Equal(5, new HashSet<string>(goons.ConvertAll(g => g.Position.ToString())).Count);
		}

		[Fact]
		public void PolicePressureGrowsFaster()
		{
			Game.Load(3);
			var law = new LawController { Intensity = 0.5f };
			// Increases grow by half (0.1 adds 0.15), while decreases stay as given (0.65 to
			// 0.55).
			law.ChangeInternalIntensity(0.1f);
			Assert.Equal(0.65f, law.Intensity, 4);
			law.ChangeInternalIntensity(-0.1f);
			Assert.Equal(0.55f, law.Intensity, 4);
			Assert.Equal(3, new PoliceStation { OfficerCount = 6 }.StartPatrol(2));
			var crime = new PlayerCrimeData { CurrentPursuitLevel = EPursuitLevel.Investigating };
			// Escalation drops from 60 s to 40 s, so 39 s stays at Investigating and the 40th
			// second escalates.
			crime.Tick(39f);
			Assert.Equal(EPursuitLevel.Investigating, crime.CurrentPursuitLevel);
			crime.Tick(1f);
			Assert.Equal(EPursuitLevel.Arresting, crime.CurrentPursuitLevel);
		}

		[Fact]
		public void CustomersOrderAndSpendMore()
		{
			Game.Load(3); // DealVolume x2
			var data = new CustomerData { MinWeeklySpend = 200, MaxWeeklySpend = 500, MinOrdersPerWeek = 1, MaxOrdersPerWeek = 5 };
			Customer.LockedCustomers.Add(new Customer { CustomerData = data });
			Host.Frames(10);
			// Spend 200-500 doubles to 400-1000, orders 1-5 become 2-7 rather than 2-10, and this
			// customer is a locked one.
			Assert.Equal((400f, 1000f, 2, 7), (data.MinWeeklySpend, data.MaxWeeklySpend, data.MinOrdersPerWeek, data.MaxOrdersPerWeek));
		}

		[Fact]
		public void LaunderCapacityScalesWithoutCompounding()
		{
			Game.Load(4);
			var business = new Business { PropertyName = "Car Wash", LaunderCapacity = 10000 };
			Business.Businesses.Add(business);
			// Fifty frames still give 10000 times 3.25 = 32500 once, not compounded.
			Host.Frames(50);
			Assert.Equal(32500, business.LaunderCapacity);
		}

		[Fact]
		public void SupplierCreditLimitScales()
		{
			Game.Load(3);
			Assert.Equal(1250, new Supplier { DeadDropLimit = 500 }.GetDeadDropLimit());
		}

		[Fact]
		public void PricesScaleOnceAndAreRestoredOnLeaving()
		{
			var property = new Property { PropertyName = "Bungalow", Price = 100000 };
			var seed = new StorableItemDefinition { Name = "Seed", BasePurchasePrice = 20 };
			var van = new LandVehicle { VehicleName = "Van", VehiclePrice = 8000 };
			// Two load-and-leave rounds: each scales from the restored base (100000, 20, 8000 by
			// 1.15) and restores it again.
			for (int load = 0; load < 2; load++)
			{
				Game.Load(4);
				Property.Properties.Add(property);
				StorableItemDefinition.Definitions.Add(seed);
				LandVehicle.Vehicles.Add(van);
				Host.Frames(50);
				Assert.Equal((115000f, 23f, 9200f), (property.Price, seed.BasePurchasePrice, van.VehiclePrice));
				Host.LeaveGame();
				Assert.Equal((100000f, 20f, 8000f), (property.Price, seed.BasePurchasePrice, van.VehiclePrice));
			}
		}

		[Fact]
		public void DebugLogShowsEachChangedValueOnce()
		{
			Game.Load(3);
			Config.DebugLog.Value = true;
			var supplier = new Supplier { DeadDropLimit = 700 };
			string log = Game.Log(() =>
			{
				supplier.GetDeadDropLimit();
				supplier.GetDeadDropLimit();
				supplier.DeadDropLimit = 800;
				supplier.GetDeadDropLimit();
			});
			// Two calls at 700 log a single line, and a new value of 800 logs its own line.
			Assert.Equal(1, log.Split("[SupplierLimits x2.5] supplier dead-drop credit: 700 -> 1750").Length - 1);
			Assert.Contains("[SupplierLimits x2.5] supplier dead-drop credit: 800 -> 2000", log);
		}
	}
}
