using System.Collections.Generic;

/// <summary>
/// The game's telemetry events.
/// </summary>
public static class Telemetry
{
	// Event Names
	private static class Events
	{
		public const string CHARACTER_EVOLUTION = "Character.Evolution";
		public const string CHARACTER_SELECTION_MULTI = "Character.Selection_Multi";
		public const string CHARACTER_SELECTION_SOLO = "Character.Selection_Solo";
		public const string CHARACTER_UPGRADED = "Character.Upgraded";
		public const string COGWHEEL_COMPLETED = "CogWheel.Completed";
		public const string FTUX_SOLO_COMPLETED = "FTUX.Solo_Completed";
		public const string FTUX_SOLO_STARTED = "FTUX.Solo_Started";
		public const string FTUX_SOLO_STEPS = "FTUX.Solo_Steps";
		public const string MAIN_MENU_COLLECTION_TAPPED = "MainMenu.Collection_Tapped";
		public const string MAIN_MENU_MULTI_TAPPED = "MainMenu.Multi_Tapped";
		public const string MAIN_MENU_SOLO_TAPPED = "MainMenu.Solo_Tapped";
		public const string MULTI_TRIAL = "Multi.Trial";
		public const string MULTI_TRIAL_COMPLETED = "Multi.Trial_Completed";
		public const string PURCHASE_FUNNEL = "Store.PurchaseFunnel";
		public const string RACE_BOOST_TAPPED = "Race.BoostTapped";
		public const string RACE_COMPLETED_COG_EARNED = "Race.Completed_CogEarned";
		public const string RACE_COMPLETED_LOST = "Race.Completed_Lost";
		public const string RACE_COMPLETED_WON = "Race.Completed_Won";
		public const string RACE_LOCATION_SELECTED_MULTI = "Race.Location_Selected_Multi";
		public const string RACE_PAUSE_TAPPED = "Race.PauseTapped";
		public const string RACE_STARTED = "Race.Started";
		public const string RACE_STUNT_TAPPED = "Race.StuntTapped";
		public const string STORE_ENTRY = "Store.Entry";
		public const string UPSELL_REACHED = "Upsell.Reached";
		public const string UPSELL_REACHED_PURCHASED = "Upsell.Reached_Purchased";
	}

	// Parameter Names
	private static class Parameters
	{
		public const string COUNT = "count";
		public const string EVOLUTION = "evolution";
		public const string FROM_VIEW = "from";
		public const string GAME_MODE = "mode";
		public const string RIVAL = "rival";
		public const string STAT = "stat";
		public const string STEP = "step";
		public const string TRACK = "track";
		public const string TRAINS = "trains";
	}

	// Main Menu
	public static void MainMenu_Solo_Tapped()
	{
		LogEvent(Events.MAIN_MENU_SOLO_TAPPED);
	}

	public static void MainMenu_Multi_Tapped()
	{
		LogEvent(Events.MAIN_MENU_MULTI_TAPPED);
	}

	public static void MainMenu_Collection_Tapped()
	{
		LogEvent(Events.MAIN_MENU_COLLECTION_TAPPED);
	}

	// First Time User Experience
	public static void FTUX_Solo_Started()
	{
		LogEvent(Events.FTUX_SOLO_STARTED);
	}

	public static void FTUX_Solo_Steps(string step)
	{
		LogEvent(Events.FTUX_SOLO_STEPS, Parameters.STEP, step);
	}

	public static void FTUX_Solo_Completed()
	{
		LogEvent(Events.FTUX_SOLO_COMPLETED);
	}

	// Characters
	public static void Character_SelectionSolo(string train)
	{
		LogEvent(Events.CHARACTER_SELECTION_SOLO, Parameters.TRAINS, train);
	}

	public static void Character_SelectionMulti(string trains)
	{
		LogEvent(Events.CHARACTER_SELECTION_MULTI, Parameters.TRAINS, trains);
	}

	public static void Character_Evolution(string train)
	{
		LogEvent(Events.CHARACTER_EVOLUTION, Parameters.TRAINS, train);
	}

	public static void Character_Upgraded(string train, string stat)
	{
		LogEvent(Events.CHARACTER_UPGRADED, Parameters.TRAINS, train, Parameters.STAT, stat);
	}

	public static void CogWheel_Completed(string train)
	{
		LogEvent(Events.COGWHEEL_COMPLETED, Parameters.TRAINS, train);
	}

	// Race
	public static void Race_Location_Selected_Multi(string track, string trains)
	{
		LogEvent(Events.RACE_LOCATION_SELECTED_MULTI, Parameters.TRACK, track, Parameters.TRAINS, trains);
	}

	public static void Race_Started(string gameMode, string trains)
	{
		LogEvent(Events.RACE_STARTED, Parameters.GAME_MODE, gameMode, Parameters.TRAINS, trains);
	}

	public static void Race_PauseTapped(string gameMode, string trains)
	{
		LogEvent(Events.RACE_PAUSE_TAPPED, Parameters.GAME_MODE, gameMode, Parameters.TRAINS, trains);
	}

	public static void Race_BoostTapped(string gameMode, string train)
	{
		LogEvent(Events.RACE_BOOST_TAPPED, Parameters.GAME_MODE, gameMode, Parameters.TRAINS, train);
	}

	public static void Race_StuntTapped(string gameMode, string train)
	{
		LogEvent(Events.RACE_STUNT_TAPPED, Parameters.GAME_MODE, gameMode, Parameters.TRAINS, train);
	}

	public static void Race_Completed_Won(string gameMode, string trains)
	{
		LogEvent(Events.RACE_COMPLETED_WON, Parameters.GAME_MODE, gameMode, Parameters.TRAINS, trains);
	}

	public static void Race_Completed_Lost(string train, string rival)
	{
		LogEvent(Events.RACE_COMPLETED_LOST, Parameters.TRAINS, train, Parameters.RIVAL, rival);
	}

	public static void Race_Completed_CogEarned(string gameMode, string train)
	{
		LogEvent(Events.RACE_COMPLETED_COG_EARNED, Parameters.GAME_MODE, gameMode, Parameters.TRAINS, train);
	}

	// Two Players Trial
	public static void Multi_Trial(string trialsCompleted)
	{
		LogEvent(Events.MULTI_TRIAL, Parameters.COUNT, trialsCompleted);
	}

	public static void Multi_Trial_Completed()
	{
		LogEvent(Events.MULTI_TRIAL_COMPLETED);
	}

	// Store
	public static void StoreEntry(string fromView)
	{
		LogEvent(Events.STORE_ENTRY, Parameters.FROM_VIEW, fromView);
	}

	public static void PurchaseFunnel(string fromView)
	{
		LogEvent(Events.PURCHASE_FUNNEL, Parameters.FROM_VIEW, fromView);
	}

	public static void Upsell_Reached(string evolution)
	{
		LogEvent(Events.UPSELL_REACHED, Parameters.EVOLUTION, evolution);
	}

	public static void Upsell_Reached_Purchased(string evolution)
	{
		LogEvent(Events.UPSELL_REACHED_PURCHASED, Parameters.EVOLUTION, evolution);
	}

	// Private Methods
	private static void LogEvent(string eventName, params string[] keysAndValues)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			parameters[keysAndValues[i]] = keysAndValues[i + 1];
		}

		LandanoTelemetryWrapper.LogEvent(eventName, parameters, false);
	}
}
