using System;
using System.Collections.Generic;
using System.IO;
using CrewScaling;
using ScheduleOne.DevUtilities;
using ScheduleOne.Economy;
using ScheduleOne.ItemFramework;
using ScheduleOne.Levelling;
using ScheduleOne.Persistence;
using ScheduleOne.Property;
using ScheduleOne.Variables;
using ScheduleOne.Vehicles;

// Harmony patches and the mod's state are process-wide: one mod, tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CrewScaling.Tests
{
	// Joins the mod as the example host does, started once with a settings file of its own.
	internal static class Game
	{
		internal static readonly StringWriter Output = new StringWriter();
		internal static readonly string InitLog;

		static Game()
		{
			Directory.CreateDirectory("UserData");
			File.WriteAllText(MelonLoader.MelonPreferences.FilePath, "[CrewScaling]\nDefaultCrewSize = 3\n\n[CrewScaling_Systems]\nCartelQuota_K = 1.0\n");
			Console.SetOut(Output);
			Host.Start();
			InitLog = Output.ToString();
		}

		// Leaves any game, resets the settings and the world, then loads a save as host (or client).
		// crew: OverrideCrewSize, 0 for none.
		internal static VariableDatabase Load(int crew, Dictionary<string, string> save = null, bool server = true, LevelManager levels = null)
		{
			if (Singleton<LoadManager>.Instance != null) Host.LeaveGame();
			Config.Enabled.Value = true;
			Config.DebugLog.Value = false;
			Config.OverrideCrewSize.Value = crew;
			foreach (ScaledSystem s in Enum.GetValues(typeof(ScaledSystem))) Config.Get(s).Enabled.Value = true;
			Business.Businesses.Clear();
			Property.Properties.Clear();
			StorableItemDefinition.Definitions.Clear();
			LandVehicle.Vehicles.Clear();
			Customer.UnlockedCustomers.Clear();
			Customer.LockedCustomers.Clear();
			NetworkSingleton<LevelManager>.Instance = levels;
			return Host.LoadGame(server, save ?? new Dictionary<string, string>());
		}

		internal static float Var(string name) => ((NumberVariable)NetworkSingleton<VariableDatabase>.Instance.VariableDict[name]).Value;

		// What the mod logs while act runs.
		internal static string Log(Action act)
		{
			int from = Output.GetStringBuilder().Length;
			act();
			return Output.ToString().Substring(from);
		}
	}
}
