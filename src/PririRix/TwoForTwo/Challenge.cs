/*
 * Holds one challenge as a type, two integer parameters x and y, a board size and a grid string,
 * all fixed by the constructor and read through getter-only properties; SerializeField lets Unity
 * store the private fields. Description picks a localized format string by type and fills it with
 * x and/or y. For count-based types it also adds the word form that Helpers.PluralForm returns for
 * that count. Which of x and y is the target and which the limit differs per type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using PririRix.Lang;
using Assets.Scripts.Synonia;
using Assets.Base;

namespace PririRix.TwoForTwo
{
	[System.Serializable]
	public class Challenge
	{
		[SerializeField]
		private ChallengeType type;
		[SerializeField]
		private int x;
		[SerializeField]
		private int y;
		[SerializeField]
		private IntVector2 size;
		[SerializeField]
		private string grid;

		public Challenge (ChallengeType type, int x, int y, IntVector2 size, string grid)
		{
			this.type = type;
			this.x = x;
			this.y = y;
			this.size = size;
			this.grid = grid;
		}

		public ChallengeType Type
		{
			get
			{
				return type;
			}
		}

		public int X
		{
			get
			{
				return x;
			}
		}

		public int Y
		{
			get
			{
				return y;
			}
		}

		public IntVector2 Size
		{
			get
			{
				return size;
			}
		}

		public string Grid
		{
			get
			{
				return grid;
			}
		}


		public string Description
		{
			get
			{
				// Both start empty, so a type that matches no case returns an empty string.
				string description = string.Empty;
				string timesText = string.Empty;

				switch (type)
				{
					case ChallengeType.ReachNumberX:
						description = string.Format(LangManager.Instance.Get("ChallengesReachNumberX"), x);
						break;
					case ChallengeType.ReachNumberXInYMoves:
						// y is the move limit here; the PluralForm result fills the third
						// placeholder, after x and y.
						timesText = Helpers.PluralForm(y,
						                               LangManager.Instance.Get("ChallengesMove1"),
						                               LangManager.Instance.Get("ChallengesMove2"),
						                               LangManager.Instance.Get("ChallengesMove3"));
						description = string.Format(LangManager.Instance.Get("ChallengesReachNumberXInYMoves"), x, y, timesText);

						// The extra phrase is appended only for limits above one: y = 1 gives the
						// plain sentence, and y = 3 adds it after a space.
						if(y > 1)
						{
							description += " " + LangManager.Instance.Get("ChallengesOrLess");
						}
						break;
					case ChallengeType.ReachNumberXInLessThanYSeconds:
						timesText = Helpers.PluralForm(y, 
						                               LangManager.Instance.Get("ChallengesSeconds1"),
						                               LangManager.Instance.Get("ChallengesSeconds2"),
						                               LangManager.Instance.Get("ChallengesSeconds3"));
						description = string.Format(LangManager.Instance.Get("ChallengesReachNumberXInLessThanYSeconds"), x, y, timesText);
						break;
					case ChallengeType.JamBoard:
						description = LangManager.Instance.Get("ChallengesJamBoard");
						break;
					case ChallengeType.JamBoardOnXMoves:
						timesText = Helpers.PluralForm(y,
						                               LangManager.Instance.Get("ChallengesMove1"),
						                               LangManager.Instance.Get("ChallengesMove2"),
						                               LangManager.Instance.Get("ChallengesMove3"));
						// For this type the move count comes from y; x is not passed, so the
						// format uses only placeholders 0 and 1.
						description = string.Format(LangManager.Instance.Get("ChallengesJamBoardOnXMoves"), y, timesText);
						break;
					case ChallengeType.JamBoardInLessThanXSeconds:
						timesText = Helpers.PluralForm(y,
						                               LangManager.Instance.Get("ChallengesSeconds1"),
						                               LangManager.Instance.Get("ChallengesSeconds2"),
						                               LangManager.Instance.Get("ChallengesSeconds3"));
						description = string.Format(LangManager.Instance.Get("ChallengesJamBoardInLessThanXSeconds"), y, timesText);
						break;
					case ChallengeType.ConnectXAmountOfYNumberInOneMove:
						// Here the word form follows x, and the format receives y first and x
						// second, so y fills placeholder 0.
						timesText = Helpers.PluralForm(x,
						                               LangManager.Instance.Get("MissionTime1"),
						                               LangManager.Instance.Get("MissionTime2"),
						                               LangManager.Instance.Get("MissionTime3"));
						description = string.Format(LangManager.Instance.Get("ChallengesConnectXAmountOfYNumberInOneMove"), y, x, timesText);
						break;
					case ChallengeType.MoveDownNumberX:
						description = string.Format(LangManager.Instance.Get("ChallengesMoveDownNumberX"), x);
						break;
					default:
						break;
				}

				return description;
			}
		}
	}
}
