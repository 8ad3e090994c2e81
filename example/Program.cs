/*
 * Runs the CrewScaling mod end to end without the game. Host finds the mod through its assembly's
 * MelonInfo attribute, builds it and initialises it, then drives it with OnUpdate frames while
 * LoadGame and LeaveGame switch the game's loaded state and variable database. Main reads a
 * name=value save, registers a few game objects and loads as the server. It prints each scaled
 * value next to its vanilla one, writes the persistent variables and TotalXP back to the save, and
 * leaves. It then joins as a client with only the host's Shared variables and prints what the
 * client sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CrewScaling;
using FishNet;
using MelonLoader;
using ScheduleOne.Cartel;
using ScheduleOne.DevUtilities;
using ScheduleOne.Economy;
using ScheduleOne.ItemFramework;
using ScheduleOne.Law;
using ScheduleOne.Levelling;
using ScheduleOne.Map;
using ScheduleOne.Persistence;
using ScheduleOne.PlayerScripts;
using ScheduleOne.Property;
using ScheduleOne.Variables;
using ScheduleOne.Vehicles;
using UnityEngine;

// The example host: MelonLoader's part (find the mod through its MelonInfo, initialise it, call OnUpdate
// every frame) and the game's part (load a save, use each scaled system, save, leave; then join as a
// client), on the stand-ins in stubs/. All the scaling is the mod's own.
public static class Host
{
	/// <summary>
	/// Set once by Start, and every frame and every load or leave drives this same instance, so
	/// Start must come before all of them.
	/// </summary>
	public static MelonMod Mod;

	public static void Start()
	{
		// The assembly is found by name, and its MelonInfo attribute names the mod's type; an
		// assembly without that attribute leaves info null, and the next line throws.
		MelonInfoAttribute info = Assembly.Load("CrewScaling").GetCustomAttribute<MelonInfoAttribute>();
		// This needs a public parameterless constructor; the MelonMod base constructor sets the
		// logger and the Harmony instance from the same attribute.
		Mod = (MelonMod)Activator.CreateInstance(info.SystemType);
		Mod.OnInitializeMelon();
	}

	// A frame every 0.1 s of unscaled time.
	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			// Time moves before each OnUpdate, so ten frames show the mod one second passing.
			Time.unscaledTime += 0.1f;
			Mod.OnUpdate();
		}
	}

	// The game's load: a new variable database, the saved (or, on a client, the host's) values, then the game
	// marked loaded and a second of frames.
	public static VariableDatabase LoadGame(bool server, IDictionary<string, string> values)
	{
		// Set before the database exists, so whatever runs in Awake already sees the right role.
		InstanceFinder.IsServer = server;
		var db = new VariableDatabase();
		// Awake makes db the current database, and values are set only after it because
		// SetVariableValue drops names that have no variable yet, such as TotalXP from the save.
		db.Awake();
		foreach (KeyValuePair<string, string> kv in values) db.SetVariableValue(kv.Key, kv.Value);
		// One LoadManager is kept across loads, and only its flag changes.
		Singleton<LoadManager>.Instance ??= new LoadManager();
		Singleton<LoadManager>.Instance.IsGameLoaded = true;
		// Ten frames, one second, let the mod's OnUpdate act on the newly loaded game.
		Frames(10);
		return db;
	}

	public static void LeaveGame()
	{
		Singleton<LoadManager>.Instance.IsGameLoaded = false;
		// The database goes with the game, so a later load starts from a fresh one.
		NetworkSingleton<VariableDatabase>.Instance = null;
		Frames(10);
	}

	public static Dictionary<string, string> Values(VariableDatabase db, Func<BaseVariable, bool> which)
	{
		// The keys of VariableDict are the names CreateVariable stored, so ToDictionary meets no
		// duplicate names here.
		return db.VariableDict.Values.Where(which).ToDictionary(v => v.Name, v => v.GetValue());
	}
}

public static class Program
{
	/// <summary>
	/// The 0.### format applies only to numbers, so floats print with at most three decimals
	/// (0.70000005 as 0.7), while strings such as ranges print as given.
	/// </summary>
	private static void Show(string what, object value, object vanilla) => Console.WriteLine($"  {what}: {value:0.###} (vanilla {vanilla:0.###})");

	public static void Main(string[] args)
	{
		// The save path is the first argument, else save.txt in the working directory; each line
		// splits at its first '=', so a value may hold '=', but a line without one or a repeated
		// name makes the read throw.
		string savePath = args.Length > 0 ? args[0] : "save.txt";
		Host.Start();

		// The save: the game's persistent variables and the player's total XP, a name=value line each.
		var save = File.Exists(savePath)
			? File.ReadAllLines(savePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();
		// TotalXP lives in the same file: a missing entry starts at 3000, and text that is not an
		// integer makes int.Parse throw.
		var levels = new LevelManager { XPPerTier = 200, TotalXP = save.TryGetValue("TotalXP", out string xp) ? int.Parse(xp) : 3000 };
		NetworkSingleton<LevelManager>.Instance = levels;
		var laundromat = new Business { PropertyName = "Laundromat", Price = 4000, LaunderCapacity = 2000 };
		var carWash = new Business { PropertyName = "Car Wash", Price = 20000, LaunderCapacity = 8000 };
		Business.Businesses.AddRange(new[] { laundromat, carWash });
		var bungalow = new Property { PropertyName = "Bungalow", Price = 6000 };
		// Businesses are properties too, so both lists hold them.
		Property.Properties.AddRange(new Property[] { laundromat, carWash, bungalow });
		var seed = new StorableItemDefinition { Name = "OG Kush seed", BasePurchasePrice = 30 };
		var pot = new StorableItemDefinition { Name = "Plastic pot", BasePurchasePrice = 20 };
		StorableItemDefinition.Definitions.AddRange(new[] { seed, pot });
		var van = new LandVehicle { VehicleName = "Van", VehiclePrice = 8000 };
		LandVehicle.Vehicles.Add(van);
		var sam = new CustomerData { MinWeeklySpend = 200, MaxWeeklySpend = 500, MinOrdersPerWeek = 1, MaxOrdersPerWeek = 3 };
		var kim = new CustomerData { MinWeeklySpend = 400, MaxWeeklySpend = 800, MinOrdersPerWeek = 2, MaxOrdersPerWeek = 5 };
		Customer.UnlockedCustomers.Add(new Customer { CustomerData = sam });
		var locked = new Customer { CustomerData = kim, SampleAppeal = 0.6f };
		Customer.LockedCustomers.Add(locked);

		Console.WriteLine("== Host: loading " + savePath);
		// In the server load, the saved values fill the variables that exist once Awake has run.
		VariableDatabase db = Host.LoadGame(true, save);
		Console.WriteLine($"  crew size: {Crew.CrewSize}");
		Show("regional activity cooldown (h)", new CartelRegionActivities { CooldownHours = 24 }.GetNewCooldown(EMapRegion.Westville), 24);
		Show("global activity cooldown (h)", new CartelActivities { CooldownHours = 48 }.GetNewCooldown(), 48);
		var ambush = new Ambush { GoonCount = 3, Pool = new GoonPool { Available = 10 } };
		Vector3[] points = { new Vector3(0, 0, 0), new Vector3(5, 0, 0), new Vector3(0, 0, 5) };
		// With three points and three goons, the vanilla count is min(3, 3) = 3.
		Show("ambush goons", ambush.SpawnAmbush(EMapRegion.Westville, points).Count, 3);
		var deals = new CartelDealManager { ProductQuantityMin = 10, ProductQuantityMax = 20 };
		deals.StartDeal();
		// The stub rolls from Min to Max inclusive, hence the vanilla 10-20.
		Show("truce deal quantity", deals.ActiveDealQuantity, "10-20");
		Show("supplier dead-drop limit", new Supplier { DeadDropLimit = 500 }.GetDeadDropLimit(), 500);
		Show("Laundromat launder capacity", laundromat.LaunderCapacity, 2000);
		Show("Car Wash launder capacity", carWash.LaunderCapacity, 8000);
		Show("Sam orders/week, weekly spend", $"{sam.MinOrdersPerWeek}-{sam.MaxOrdersPerWeek}, {sam.MinWeeklySpend}-{sam.MaxWeeklySpend}", "1-3, 200-500");
		Show("Kim orders/week, weekly spend", $"{kim.MinOrdersPerWeek}-{kim.MaxOrdersPerWeek}, {kim.MinWeeklySpend}-{kim.MaxWeeklySpend}", "2-5, 400-800");
		levels.GetRankAndTier(out ERank rank, out int tier);
		Show("XP per tier (Street Rat)", levels.GetXPForTier(ERank.Street_Rat), 200);
		Console.WriteLine($"  total XP: {levels.TotalXP}, rank {rank} {tier}");
		Show("Kim's sample success chance", locked.GetSampleSuccess(), 0.6f);
		var influence = new CartelInfluence();
		influence.Influence[EMapRegion.Westville] = 0.8f;
		influence.ChangeInfluence(EMapRegion.Westville, -0.1f);
		// Vanilla gives 0.8 - 0.1 = 0.7, clamped to 0..1.
		Show("Westville influence after a -0.1 change", influence.Influence[EMapRegion.Westville], 0.7f);
		var law = new LawController { Intensity = 0.2f };
		law.ChangeInternalIntensity(0.1f);
		Show("law intensity after a +0.1 change", law.Intensity, 0.3f);
		// With six officers and two requested, vanilla sends min(2, 6) = 2.
		Show("patrol officers", new PoliceStation { OfficerCount = 6 }.StartPatrol(2), 2);
		Show("pursuit escalation time (s)", new PlayerCrimeData().GetEscalationTime(), 60);
		Show("Bungalow price", bungalow.Price, 6000);
		Show("OG Kush seed price", seed.BasePurchasePrice, 30);
		Show("Van price", van.VehiclePrice, 8000);

		// These are taken while the game is still loaded, and TotalXP joins the persistent
		// variables so the next run restores it.
		Dictionary<string, string> saved = Host.Values(db, v => v.Persistent);
		saved["TotalXP"] = levels.TotalXP.ToString();
		File.WriteAllLines(savePath, saved.Select(kv => kv.Key + "=" + kv.Value));
		// Shared variables are what a client gets from the host, so they are kept for the client
		// join below.
		Dictionary<string, string> shared = Host.Values(db, v => v.ReplicationMode == EVariableReplicationMode.Shared);
		Host.LeaveGame();
		Console.WriteLine("== Host: left the game, saved to " + savePath);
		// These lines show the values the game holds after leaving.
		Console.WriteLine($"  crew size: {Crew.CrewSize}");
		Console.WriteLine($"  launder capacities: {laundromat.LaunderCapacity}, {carWash.LaunderCapacity}");
		Console.WriteLine($"  prices: {bungalow.Price}, {seed.BasePurchasePrice}, {van.VehiclePrice}");
		Console.WriteLine($"  Sam: {sam.MinOrdersPerWeek}-{sam.MaxOrdersPerWeek}, {sam.MinWeeklySpend}-{sam.MaxWeeklySpend}");

		Console.WriteLine("== Client: joining the host's game");
		// The client loads as a non-server with only the host's Shared values, so its crew size
		// and multipliers come from them.
		Host.LoadGame(false, shared);
		Console.WriteLine($"  crew size: {Crew.CrewSize}");
		Show("supplier dead-drop limit", new Supplier { DeadDropLimit = 500 }.GetDeadDropLimit(), 500);
		Host.LeaveGame();
	}
}
