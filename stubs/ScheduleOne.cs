// Stand-in for the game's own code (ScheduleOne.*), which can't be had here: only the members the mod and
// the example host call, each doing the plain thing with values the host sets. Methods the mod patches are
// kept from inlining so Harmony's patches take effect.
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using FishNet.Object;
using ScheduleOne.DevUtilities;
using ScheduleOne.Map;
using ScheduleOne.PlayerScripts;
using UnityEngine;

namespace ScheduleOne.DevUtilities
{
	public class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		public static T Instance { get; set; }
	}

	public class NetworkSingleton<T> : NetworkBehaviour where T : NetworkSingleton<T>
	{
		public static T Instance { get; set; }
	}

	public static class GameManager
	{
		public static bool IS_TUTORIAL;
	}
}

namespace ScheduleOne.Persistence
{
	public class LoadManager : Singleton<LoadManager>
	{
		public bool IsGameLoaded { get; set; }
	}
}

namespace ScheduleOne.Variables
{
	public enum EVariableMode { Global, Player }

	public enum EVariableReplicationMode { Local, Shared }

	public class BaseVariable
	{
		public string Name;
		public bool Persistent;
		public EVariableReplicationMode ReplicationMode;

		public virtual void SetValue(string value) { }

		public virtual string GetValue() => "";
	}

	public class NumberVariable : BaseVariable
	{
		public float Value;

		public override void SetValue(string value) => Value = float.Parse(value, CultureInfo.InvariantCulture);

		public override string GetValue() => Value.ToString(CultureInfo.InvariantCulture);
	}

	public class VariableDatabase : NetworkSingleton<VariableDatabase>
	{
		public enum EVariableType { Bool, Number }

		public Dictionary<string, BaseVariable> VariableDict = new Dictionary<string, BaseVariable>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// In this stub every variable becomes a NumberVariable, whatever type, mode or owner is
		/// passed, so a Bool variable's value must parse as a float; the game builds a variable of
		/// the matching type.
		/// </summary>
		public void CreateVariable(string name, EVariableType type, string initialValue, bool persistent, EVariableMode mode, Player owner, EVariableReplicationMode replicationMode)
		{
			var variable = new NumberVariable { Name = name, Persistent = persistent, ReplicationMode = replicationMode };
			variable.SetValue(initialValue);
			VariableDict[name] = variable;
		}

		/// <summary>
		/// The network flag is ignored and nothing is replicated here, whereas in the game a change
		/// to a Shared variable reaches the other players.
		/// </summary>
		public void SetVariableValue(string variableName, string value, bool network = true)
		{
			if (VariableDict.TryGetValue(variableName, out BaseVariable variable)) variable.SetValue(value);
		}
	}
}

namespace ScheduleOne.PlayerScripts
{
	public class Player : NetworkBehaviour
	{
	}

	public enum EPursuitLevel { None, Investigating, Arresting, NonLethal, Lethal }

	public class PlayerCrimeData : NetworkBehaviour
	{
		public EPursuitLevel CurrentPursuitLevel;
		public float TimeInCurrentLevel;
		public float EscalationTime = 60f;

		// Seconds a pursuit level lasts before it escalates.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetEscalationTime() => EscalationTime;

		public void Tick(float deltaTime)
		{
			if (CurrentPursuitLevel == EPursuitLevel.None || CurrentPursuitLevel == EPursuitLevel.Lethal) return;
			TimeInCurrentLevel += deltaTime;
			if (TimeInCurrentLevel < GetEscalationTime()) return;
			CurrentPursuitLevel++;
			TimeInCurrentLevel = 0f;
		}
	}
}

namespace ScheduleOne.Map
{
	public enum EMapRegion { Northtown, Westville, Downtown, Docks, Suburbia, Uptown }
}

namespace ScheduleOne.Law
{
	public class LawController : NetworkSingleton<LawController>
	{
		public float Intensity;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeInternalIntensity(float change) => Intensity = Mathf.Clamp01(Intensity + change);
	}

	public class PoliceStation : NetworkBehaviour
	{
		public int OfficerCount;

		// Returns how many officers go on the patrol: no more than the station holds.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int StartPatrol(int requestedOfficers) => Mathf.Min(requestedOfficers, OfficerCount);
	}
}

namespace ScheduleOne.Levelling
{
	public enum ERank { Street_Rat, Hoodlum, Peddler, Hustler, Bagman, Enforcer, Shot_Caller, Block_Boss, Underlord, Baron, Kingpin }

	public class LevelManager : NetworkSingleton<LevelManager>
	{
		public const int TiersPerRank = 5;
		public int TotalXP;
		public int XPPerTier = 200;

		// XP needed for each tier of a rank; higher ranks need more.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetXPForTier(ERank rank) => XPPerTier * ((int)rank + 1);

		public void GetRankAndTier(out ERank rank, out int tier)
		{
			int xp = TotalXP;
			rank = ERank.Street_Rat;
			tier = 1;
			while (rank < ERank.Kingpin && xp >= GetXPForTier(rank))
			{
				xp -= GetXPForTier(rank);
				if (++tier <= TiersPerRank) continue;
				tier = 1;
				rank++;
			}
		}
	}
}

namespace ScheduleOne.Cartel
{
	public class CartelRegionActivities : NetworkBehaviour
	{
		public int CooldownHours;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetNewCooldown(EMapRegion region) => CooldownHours;
	}

	public class CartelActivities : NetworkBehaviour
	{
		public int CooldownHours;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetNewCooldown() => CooldownHours;
	}

	public class CartelGoon : NetworkBehaviour
	{
		public Vector3 Position;
	}

	public class GoonPool : NetworkBehaviour
	{
		public int Available;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<CartelGoon> SpawnMultipleGoons(Vector3 origin, int count)
		{
			var goons = new List<CartelGoon>();
			for (; goons.Count < count && Available > 0; Available--) goons.Add(new CartelGoon { Position = origin });
			return goons;
		}
	}

	public class Ambush : NetworkBehaviour
	{
		public GoonPool Pool;
		public int GoonCount;

		// One goon a spawn point.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<CartelGoon> SpawnAmbush(EMapRegion region, Vector3[] spawnPoints)
		{
			List<CartelGoon> goons = Pool.SpawnMultipleGoons(spawnPoints[0], Mathf.Min(GoonCount, spawnPoints.Length));
			for (int i = 0; i < goons.Count; i++) goons[i].Position = spawnPoints[i];
			return goons;
		}
	}

	public class CartelDealManager : NetworkBehaviour
	{
		public int ProductQuantityMin;
		public int ProductQuantityMax;
		public int ActiveDealQuantity;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartDeal() => ActiveDealQuantity = UnityEngine.Random.Range(ProductQuantityMin, ProductQuantityMax + 1);
	}

	public class CartelInfluence : NetworkBehaviour
	{
		public Dictionary<EMapRegion, float> Influence = new Dictionary<EMapRegion, float>();

		// A server RPC: the networking codegen moves its body into the generated logic method.
		public void ChangeInfluence(EMapRegion region, float amount) => RpcLogic___ChangeInfluence_2876447271(region, amount);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RpcLogic___ChangeInfluence_2876447271(EMapRegion region, float amount)
		{
			Influence.TryGetValue(region, out float current);
			Influence[region] = Mathf.Clamp01(current + amount);
		}
	}
}

namespace ScheduleOne.Economy
{
	public class Supplier : NetworkBehaviour
	{
		public float DeadDropLimit;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetDeadDropLimit() => DeadDropLimit;
	}

	public class CustomerData : ScriptableObject
	{
		public float MinWeeklySpend;
		public float MaxWeeklySpend;
		public int MinOrdersPerWeek;
		public int MaxOrdersPerWeek;
	}

	public class Customer : NetworkBehaviour
	{
		public static List<Customer> UnlockedCustomers = new List<Customer>();
		public static List<Customer> LockedCustomers = new List<Customer>();
		public CustomerData CustomerData;
		public float SampleAppeal;

		// The chance that this locked customer accepts a free sample.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float GetSampleSuccess() => Mathf.Clamp01(SampleAppeal);

		// roll: the game's random draw in 0..1. An accepted sample unlocks the customer.
		public bool GiveSample(float roll)
		{
			if (!LockedCustomers.Contains(this) || roll >= GetSampleSuccess()) return false;
			LockedCustomers.Remove(this);
			UnlockedCustomers.Add(this);
			return true;
		}
	}
}

namespace ScheduleOne.Property
{
	public class Property : NetworkBehaviour
	{
		public static List<Property> Properties = new List<Property>();
		public string PropertyName;
		public float Price;
	}

	public class Business : Property
	{
		public static List<Business> Businesses = new List<Business>();
		public float LaunderCapacity;
	}
}

namespace ScheduleOne.ItemFramework
{
	// Equipment, seeds and ingredients alike.
	public class StorableItemDefinition : ScriptableObject
	{
		public static List<StorableItemDefinition> Definitions = new List<StorableItemDefinition>();
		public string Name;
		public float BasePurchasePrice;
	}
}

namespace ScheduleOne.Vehicles
{
	public class LandVehicle : NetworkBehaviour
	{
		public static List<LandVehicle> Vehicles = new List<LandVehicle>();
		public string VehicleName;
		public float VehiclePrice;
	}
}
