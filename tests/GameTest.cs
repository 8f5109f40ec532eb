using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using Host;
using PririRix.TwoForTwo;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the game as the program does, in a save folder of its own that is dropped afterwards.
    /// The saves a test starts from are written the way the game writes them, before the scene loads.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        // No equal neighbours anywhere: equal numbers only meet across corners, so the first tap
        // ends the game.
        protected const string Jammed = "2 4 2 4 2 / 4 2 4 2 4 / 2 4 2 4 2 / 4 2 4 2 4 / 2 4 2 4 2";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "twofortwo-test-" + Guid.NewGuid().ToString("N"));

        protected Session Game { get; private set; }

        protected static ResourceManager Rm => ResourceManager.Instance;

        protected GameManager Manager => Game.Scene.Game;

        protected State Now => Manager.GetGameState().state;

        /// <summary>
        /// A player who has done the tutorial, took the daily gift just now and whose last classic game
        /// ended: the launch opens the menu.
        /// </summary>
        protected static Dictionary<string, object> Returning(params (string Key, object Value)[] more)
        {
            Dictionary<string, object> prefs = new Dictionary<string, object>
            {
                { "START_COUNT", 1 },
                { "GRID_STATES_ALREADY_UPGRADE", 1 },
                { "m5x5_isFinishedGame", 1 },
                { "GIFT_USE_TIME", Helpers.GetCurrentUnixTimestamp() }
            };
            foreach ((string key, object value) in more)
            {
                prefs[key] = value;
            }
            return prefs;
        }

        /// <summary>
        /// Starts the program on the saves given (none: a first launch) and lets the launch run for
        /// the seconds given.
        /// </summary>
        protected string Launch(Dictionary<string, object> prefs = null, int seed = 1, int seconds = 6)
        {
            if (prefs != null)
            {
                Engine.Reset(folder, seed);
                foreach (KeyValuePair<string, object> pref in prefs)
                {
                    if (pref.Value is int number)
                    {
                        PlayerPrefs.SetInt(pref.Key, number);
                    }
                    else
                    {
                        // Written in the current culture, as the game writes and reads its times.
                        PlayerPrefs.SetString(pref.Key, Convert.ToString(pref.Value));
                    }
                }
                PlayerPrefs.Save();
            }
            Game = new Session(folder, seed);
            return Run("wait " + seconds);
        }

        /// <summary>
        /// The menu, then a new classic game, its tiles landed.
        /// </summary>
        protected void NewClassicGame(int seed = 1, params (string Key, object Value)[] more)
        {
            Launch(Returning(more), seed);
            Assert.Equal(State.Menu, Now);
            Press("UIMenu.ClickPlayGame");
            Settle();
        }

        /// <summary>
        /// A saved board of the mode (prefix: the challenge id) that the launch offers and the player
        /// continues; a follow-up popup may open. The rows are given top first, as the screen shows
        /// them: "2 4 8* / ..." ('*' a star, "'E" a quest letter).
        /// </summary>
        protected void ContinueBoard(string board, GameMode mode = GameMode.m5x5, string prefix = "", int seed = 1, params (string Key, object Value)[] more)
        {
            Dictionary<string, object> prefs = Returning(more);
            prefs.Remove("m5x5_isFinishedGame");
            prefs["CURRENT_GAME_MODE"] = (int)mode;
            prefs[mode + prefix + "_state0"] = BoardJson(board);
            Launch(prefs, seed);
            Assert.Equal(State.LoaderGrid, Now);
            Press("UILoaderGridPopup.Continue");
            Settle();
        }

        protected static string BoardJson(string board)
        {
            string[][] rows = board.Split('/').Select(r => r.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            return SceneData.BoardJson(rows[0].Length, rows.Length, (column, row) =>
            {
                string cell = rows[rows.Length - 1 - row][column];
                int letter = cell.IndexOf('\'');
                return (int.Parse(new string(cell.TakeWhile(char.IsDigit).ToArray())), cell.Contains('*'), letter >= 0 ? cell[letter + 1] : '-');
            });
        }

        protected string Run(string command)
        {
            string output = Game.Run(command);
            Assert.DoesNotContain("error:", output);
            Assert.DoesNotContain("Exception: ", output);
            return output;
        }

        /// <summary>
        /// A button of the scene: Class[.selector].Method args, as the host's press takes it. The
        /// class's object must be on the screen, since the host would call it hidden as well.
        /// </summary>
        protected string Press(string button)
        {
            string output = Run("press " + button);
            Assert.DoesNotContain("is not on screen", output);
            return output;
        }

        protected string Screen() => Run("print");

        /// <summary>
        /// The number on the board at column, row (row 0 at the bottom).
        /// </summary>
        protected int Cell(int column, int row) => Tiles[column, row].Number;

        protected GridItem[,] Tiles => Game.Scene.MainBoard.GridItems;

        /// <summary>
        /// The numbers of the board, rows top first, as the screen shows them.
        /// </summary>
        protected string Numbers()
        {
            GridItem[,] items = Tiles;
            List<string> rows = new List<string>();
            for (int row = items.GetLength(1) - 1; row >= 0; row--)
            {
                rows.Add(string.Join(" ", Enumerable.Range(0, items.GetLength(0)).Select(c => items[c, row] == null ? "." : items[c, row].Number.ToString())));
            }
            return string.Join(" / ", rows);
        }

        /// <summary>
        /// Lets the tiles land: until each cell holds a tile that takes touches, at most five seconds.
        /// </summary>
        protected void Settle()
        {
            for (int i = 0; i < 150 && !Landed(); i++)
            {
                Game.Wait(Session.FrameTime);
            }
        }

        private bool Landed()
        {
            GridItem[,] items = Tiles;
            return items != null && items.Cast<GridItem>().All(t => t != null && t.Number != 0 && t.IsAvailableToMatch);
        }

        /// <summary>
        /// The first two orthogonal neighbours with the same number, scanning columns from the left.
        /// </summary>
        protected string Pair()
        {
            GridItem[,] items = Tiles;
            for (int c = 0; c < items.GetLength(0); c++)
            {
                for (int r = 0; r < items.GetLength(1); r++)
                {
                    if (r + 1 < items.GetLength(1) && items[c, r].Number == items[c, r + 1].Number)
                    {
                        return c + "," + r + " " + c + "," + (r + 1);
                    }
                    if (c + 1 < items.GetLength(0) && items[c, r].Number == items[c + 1, r].Number)
                    {
                        return c + "," + r + " " + (c + 1) + "," + r;
                    }
                }
            }
            throw new InvalidOperationException("no pair on " + Numbers());
        }

        /// <summary>
        /// The saved form of mission id with progress current.
        /// </summary>
        protected static string Mission(int id, int current = 0)
        {
            Mission mission = new Mission();
            mission.Generate(id);
            mission.UpdateData(current);
            return mission.ToJson();
        }

        /// <summary>
        /// The part of the scene that a serialized field of the game's component T points at (the
        /// first T of the scene).
        /// </summary>
        protected GameObject PartOf<T>(string field) where T : MonoBehaviour
        {
            T owner = Game.Scene.Roots.SelectMany(root => root.GetComponentsInChildren<T>(true)).First();
            object value = Scene.FindField(owner.GetType(), field).GetValue(owner);
            return value as GameObject ?? ((Component)value).gameObject;
        }

        /// <summary>
        /// The largest scale the parts reach while the seconds pass (1 if none pulses).
        /// </summary>
        protected float LargestScaleOver(float seconds, params Transform[] parts)
        {
            float largest = 1f;
            for (int i = 0; i < seconds * 30; i++)
            {
                Game.Wait(Session.FrameTime);
                largest = Math.Max(largest, parts.Max(p => p.localScale.x));
            }
            return largest;
        }

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
