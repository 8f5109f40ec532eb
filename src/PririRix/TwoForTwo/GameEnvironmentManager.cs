/*
 * Keeps one game session's state in memory and mirrors it in PlayerPrefs: up to three board
 * snapshots, newest first, plus countdown seconds, moves, undo count, finished flag and score.
 * Each key is the mode name, an optional prefix and a suffix, so every mode and prefix pair has
 * its own session. The constructor either migrates the older fixed keys once or loads. Setters
 * write one key at a time, while Save, reached through AddGridState, New and the migration,
 * rewrites all keys and flushes them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Assets.Scripts.Synonia;

namespace PririRix.TwoForTwo
{
	// Дает возможность сохранить/получить состояние игрового окружения
	public class GameEnvironmentManager
	{
		// OLD: данная комбинация позволяет вернуться к игре протекавшей ранее
		private const string OLD_GRID_JSON_0 = "GridJson_0";
		private const string OLD_GRID_JSON_1 = "GridJson_1";
		private const string OLD_GRID_JSON_2 = "GridJson_2";
		private const string OLD_COUNTDOWN_MODE_TIMER = "COUNTDOWN_MODE_TIMER";
		private const string OLD_COUNT_MOVES_MODE = "COUNT_MOVES_MODE";
		private const string OLD_COUNT_UNDO = "COUNT_UNDO";
		private const string OLD_IS_FINISHED_GAME = "IS_FINISHED_GAME";
		private const string OLD_SCORE = "Score";

		private int countdownModeTimer;	// Кол-во секунд для игры на время (обратный таймер)
		private int countMoves;			// Кол-во совершенных ходов
		private GameMode currentGameMode;
		private int countUndo;
		private bool isFinishedGame;
		private int score;				// Очки 
		private List<Dictionary<string, string>> gridStates = new List<Dictionary<string, string>>();	// стек с состоянием доски (0-step, 1-step)
		/// <summary>
		/// Appended to the mode name in every key; the constructor always leaves it empty, and only
		/// Load or New can set another value.
		/// </summary>
		private string additionPrefix = string.Empty;

		public GameEnvironmentManager(GameMode currentGameMode)
		{
			// check - already upgrade PlyerPrefs
			bool alreadyUpgrade = PlayerPrefsUtility.GetBool("GRID_STATES_ALREADY_UPGRADE", false);
			
			if(!alreadyUpgrade)
			{
				// Load is skipped on this path, so the mode is set here and the prefix stays
				// empty; the values land under the mode name alone, and the old keys are not
				// deleted.
				this.currentGameMode = currentGameMode;

				// поддержка старого формата хранения данных PlayerPrefs
				gridStates = new List<Dictionary<string, string>>();
				gridStates.Add(Helpers.DictStringFromJson(PlayerPrefs.GetString(OLD_GRID_JSON_0, string.Empty)));
				gridStates.Add(Helpers.DictStringFromJson(PlayerPrefs.GetString(OLD_GRID_JSON_1, string.Empty)));
				gridStates.Add(Helpers.DictStringFromJson(PlayerPrefs.GetString(OLD_GRID_JSON_2, string.Empty)));

				countdownModeTimer = PlayerPrefs.GetInt(OLD_COUNTDOWN_MODE_TIMER, 0);
				countMoves = PlayerPrefs.GetInt(OLD_COUNT_MOVES_MODE, 0);
				// A missing undo key yields UndoManager.MAX_UNDO_COUNT rather than 0; Load uses
				// the same default.
				countUndo = PlayerPrefs.GetInt(OLD_COUNT_UNDO, UndoManager.MAX_UNDO_COUNT);
				isFinishedGame = PlayerPrefs.GetInt(OLD_IS_FINISHED_GAME, 0) == 1 ? true : false;
				score = PlayerPrefs.GetInt(OLD_SCORE, 0);

				// The flag is set before Save so that the PlayerPrefs.Save call at its end flushes
				// the flag together with the migrated values.
				PlayerPrefsUtility.SetBool("GRID_STATES_ALREADY_UPGRADE", true);

				Save(currentGameMode);
			}
			else
			{
				Load(currentGameMode);
			}
		}

		#region Properties
		public int CountdownModeTimer
		{
			get { return this.countdownModeTimer; }
			// Writes only this key and does not call PlayerPrefs.Save, like the other setters;
			// with mode name A and prefix _2 the key is A_2_countdownModeTimer.
			set 
			{
				// generate combination
				string enviromentName = currentGameMode.ToString() + additionPrefix;

				countdownModeTimer = value;
				PlayerPrefs.SetInt(enviromentName + "_countdownModeTimer", countdownModeTimer);
			}
		}

		public int CountMoves
		{
			get { return this.countMoves; }
			set
			{
				// generate combination
				string enviromentName = currentGameMode.ToString() + additionPrefix;

				countMoves = value;
				PlayerPrefs.SetInt(enviromentName + "_countMoves", countMoves);
			}
		}

		public int CountUndo
		{
			get { return this.countUndo; }
			set
			{ 
				// generate combination
				string enviromentName = currentGameMode.ToString() + additionPrefix;

				countUndo = value;
				PlayerPrefs.SetInt(enviromentName + "_countUndo", countUndo);
			}
		}

		public int Score
		{
			get { return this.score; }
			set
			{
				// generate combination
				string enviromentName = currentGameMode.ToString() + additionPrefix;

				score = value;
				PlayerPrefs.SetInt(enviromentName + "_score", score);
			}
		}

		public bool IsFinishedGame
		{
			get { return this.isFinishedGame; }
			set
			{
				// generate combination
				string enviromentName = currentGameMode.ToString() + additionPrefix;

				isFinishedGame = value;
				// Stored as 1 or 0; readers treat any value other than 1 as false.
				PlayerPrefs.SetInt(enviromentName + "_isFinishedGame", (isFinishedGame == true) ? 1 : 0);
			}
		}

		public int CountGridStates
		{
			get { return gridStates.Count; }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Получить текущее состояние доски
		/// </summary>
		public Dictionary<string, string> GetCurrentGridState()
		{
			// Needs at least one state: after New or ClearGridStates the list is empty and the
			// indexer throws ArgumentOutOfRangeException. Construction and Load leave three
			// entries.
			return gridStates[0];
		}

		/// <summary>
		/// Получить предыдущее состояние доски
		/// </summary>
		public Dictionary<string, string> GetPrevGridState()
		{
			return gridStates[1];
		}

		/// <summary>
		/// Получить предпредыдуще состояние доски
		/// </summary>
		public Dictionary<string, string> GetPrevPrevGridState()
		{
			if(gridStates.Count > 2)
			{
				return gridStates[2];
			}
			else
			{
				return null;
			}
		}

		public void Load(GameMode gameMode, string prefix = "")
		{
			currentGameMode = gameMode;
			additionPrefix = prefix;

			gridStates = new List<Dictionary<string, string>>();

			// generate combination
			string enviromentName = gameMode.ToString() + prefix;

			// All three slots are added even for absent keys, so Count is 3 after Load.
			gridStates.Add(Helpers.DictStringFromJson(PlayerPrefs.GetString(enviromentName + "_state0", string.Empty)));
			gridStates.Add(Helpers.DictStringFromJson(PlayerPrefs.GetString(enviromentName + "_state1", string.Empty)));
			gridStates.Add(Helpers.DictStringFromJson(PlayerPrefs.GetString(enviromentName + "_state2", string.Empty)));

			countdownModeTimer = PlayerPrefs.GetInt(enviromentName + "_countdownModeTimer", 0);
			countMoves = PlayerPrefs.GetInt(enviromentName + "_countMoves", 0);
			countUndo = PlayerPrefs.GetInt(enviromentName + "_countUndo", UndoManager.MAX_UNDO_COUNT);
			isFinishedGame = PlayerPrefs.GetInt(enviromentName + "_isFinishedGame", 0) == 1 ? true : false;
			score = PlayerPrefs.GetInt(enviromentName + "_score", 0);
		}

		/// <summary>
		/// Existing states are written and the _state keys past them deleted, so after New no
		/// state of the previous game stays in PlayerPrefs.
		/// </summary>
		private void Save(GameMode gameMode)
		{
			// generate combination
			string enviromentName = gameMode.ToString() + additionPrefix;

			// With two states, _state0 and _state1 are written and _state2 is deleted; the mode
			// comes from the argument, the prefix from the field.
			for(int i = 0; i < gridStates.Count; i++)
			{
				PlayerPrefs.SetString(enviromentName + "_state" + i, Helpers.DictStringToJson(gridStates[i]));
			}
			for(int i = gridStates.Count; i < 3; i++)
			{
				PlayerPrefs.DeleteKey(enviromentName + "_state" + i);
			}
 
			PlayerPrefs.SetInt(enviromentName + "_countdownModeTimer", countdownModeTimer);
			PlayerPrefs.SetInt(enviromentName + "_countMoves", countMoves);
			PlayerPrefs.SetInt(enviromentName + "_countUndo", countUndo);
			PlayerPrefs.SetInt(enviromentName + "_isFinishedGame", (isFinishedGame == true) ? 1 : 0);
			PlayerPrefs.SetInt(enviromentName + "_score", score);

			PlayerPrefs.Save();
		}

		/// <summary>
		/// Начать игру с чистого листа
		/// </summary>
		public void New(GameMode currentGameMode, string prefix = "")
		{
			this.currentGameMode = currentGameMode;
			this.additionPrefix = prefix;
			// Only the board states are emptied; the timer, moves, undo count, finished flag and
			// score keep their in-memory values and are saved under the new keys.
			gridStates = new List<Dictionary<string, string>>();

			Save(currentGameMode);
		}

		/// <summary>
		/// Очистить стейт доски
		/// </summary>
		public void ClearGridStates()
		{
			gridStates.Clear();
		}
		
		/// <summary>
		/// Добавить состояние доски к стеку состояний
		/// </summary>
		public void AddGridState(Dictionary<string, string> newState)
		{
			// The newest state goes to index 0 and anything past index 2 is dropped: [A, B, C]
			// plus D becomes [D, A, B, C], then [D, A, B].
			gridStates.Insert(0, newState);
			
			if(gridStates.Count > 3)
			{
				gridStates.RemoveRange(3, gridStates.Count - 3);
			}

			Save(currentGameMode);
		}

		/// <summary>
		/// Удалить состояние из стека состояния доски
		/// </summary>
		public void RemoveGridState(Dictionary<string, string> state)
		{
			// Matching is by reference, so only the same dictionary instance is removed; nothing
			// is saved.
			gridStates.Remove(state);
		}

		public bool IssetEnviroment(GameMode gameMode, string prefix = "")
		{
			string enviromentName = gameMode.ToString() + prefix;
			// An absent key returns the "null" default, and a stored value equal to that text also
			// counts as absent. This uses the given prefix, not additionPrefix.
			return !PlayerPrefs.GetString(enviromentName + "_state0", "null").Equals("null");
		}

		public static bool IsFinishedEnviroment(GameMode gameMode, string prefix = "")
		{
			string enviromentName = gameMode.ToString() + prefix;
			return PlayerPrefs.GetInt(enviromentName + "_isFinishedGame", 0) == 1;
		}
		#endregion
	}
}
