/*
 * Keeps the undo allowance and refills it four hours after the last undo was spent. The count
 * lives in the `GameEnvironmentManager` passed to `Init`. The time of running out and the
 * lifetime-use total are persisted in `PlayerPrefs`. After `Start`, a once-per-second check either
 * refills an empty allowance whose wait has passed, or raises `OnUpdateTime` so views can redraw
 * the countdown.
 */
using System;
using Assets.Scripts.Synonia.Data;
using UnityEngine;

namespace PririRix.TwoForTwo
{
	public class UndoManager : MonoBehaviour
	{
		public event Action<int> OnUpdateCount;
		public event Action OnUpdateTime;


		public const int MAX_UNDO_COUNT = 3;

		private const String KeyTimeUseLastUndo = "TIME_USE_LAST_UNDO";
		private const String KeyTotalCountUsed = "TOTAL_COUNT_USED";

		/// <summary>
		/// Holds the Unix time at which the count last reached zero. It is 0 after a refill, and it
		/// is stored as a string because `PlayerPrefs` has no double setter.
		/// </summary>
		private double lastUse;
		private const double respawnUndo = 4 * 60 * 60; // 4 hours

		private int totalCountUsed;
		private GameEnvironmentManager gameEnvironment;

		public int Count
		{
			// Reads through `gameEnvironment`, so `Init` must run before `Count` or any other
			// member is used.
			get { return gameEnvironment.CountUndo; }
		}

		public int TotalCountUsed
		{
			get { return totalCountUsed; }
		}

		public string PrintTime
		{
			// Gives the seconds left until the refill. For example, if the count ran out at T and
			// it is now T+3600, the result is 14400 − 3600 = 10800.
			get { return (Helpers.FormatTimeWithHours(respawnUndo - (Helpers.GetCurrentUnixTimestamp() - lastUse))); }
		}

		public bool IsUseCountdown
		{
			get
			{
				return Helpers.GetCurrentUnixTimestamp() - lastUse < respawnUndo && gameEnvironment.CountUndo == 0;
			}
		}

		public void Init(GameEnvironmentManager gameEnvironment)
		{
			this.gameEnvironment = gameEnvironment;
		}

		private void Start()
		{
			lastUse = Convert.ToDouble(PlayerPrefs.GetString(KeyTimeUseLastUndo, "0"));
			totalCountUsed = PlayerPrefs.GetInt(KeyTotalCountUsed, 0);

			// Refills at load when the wait has passed while the app was closed. The per-second
			// check handles the exact boundary, since it uses `>=`.
			if (Helpers.GetCurrentUnixTimestamp() - lastUse > respawnUndo && Count == 0)
			{
				ResetCount();
			}

			// Calls the method `Time` by name every second, starting immediately.
			InvokeRepeating("Time", 0, 1f);
		}

		private void Time()
		{
			// Does nothing while undos remain. While the count is zero, it either refills and
			// notifies, or only notifies so the countdown text can tick.
			if (Helpers.GetCurrentUnixTimestamp() - lastUse >= respawnUndo && Count == 0)
			{
				ResetCount();

				if (OnUpdateTime != null)
				{
					OnUpdateTime.Invoke();
				}
			}
			else if (Helpers.GetCurrentUnixTimestamp() - lastUse < respawnUndo && Count == 0)
			{
				if (OnUpdateTime != null)
				{
					OnUpdateTime.Invoke();
				}
			}
		}

		public void ResetCount()
		{
			gameEnvironment.CountUndo = MAX_UNDO_COUNT;

			// Clearing `lastUse` makes the elapsed time large, so `IsUseCountdown` reports false
			// until the count runs out again.
			lastUse = 0;
			totalCountUsed = 0;

			PlayerPrefs.SetString(KeyTimeUseLastUndo, lastUse.ToString());
			PlayerPrefs.SetInt(KeyTotalCountUsed, totalCountUsed);

			if (OnUpdateCount != null)
			{
				OnUpdateCount.Invoke(gameEnvironment.CountUndo);
			}
		}

		public void UseUndo()
		{
			if (gameEnvironment.CountUndo > 0)
			{
				gameEnvironment.CountUndo -= 1;

				// Only the use that brings the count to zero stamps the time. For example, going
				// from 3 to 2 to 1 to 0 starts the four-hour wait on the third use.
				if (gameEnvironment.CountUndo <= 0)
				{
					gameEnvironment.CountUndo = 0;
					lastUse = Helpers.GetCurrentUnixTimestamp();

					PlayerPrefs.SetString(KeyTimeUseLastUndo, lastUse.ToString());
				}

				totalCountUsed += 1;

				PlayerPrefs.SetInt(KeyTotalCountUsed, totalCountUsed);

				if (OnUpdateCount != null)
				{
					OnUpdateCount.Invoke(gameEnvironment.CountUndo);
				}
			}
		}
	}
}
