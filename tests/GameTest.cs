using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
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
            StringBuilder json = new StringBuilder("{");
            for (int row = 0; row < rows.Length; row++)
            {
                for (int column = 0; column < rows[row].Length; column++)
                {
                    string cell = rows[row][column];
                    int j = rows.Length - 1 - row;
                    string letter = cell.Contains('\'') ? cell.Substring(cell.IndexOf('\'') + 1) : "-";
                    string number = new string(cell.TakeWhile(char.IsDigit).ToArray());
                    json.Append(json.Length > 1 ? "," : string.Empty);
                    json.AppendFormat("\"Desk{0}_{1}\":\"{2}\",\"DeskStar{0}_{1}\":\"{3}\",\"DeskLetter{0}_{1}\":\"{4}\"",
                        column, j, number, cell.Contains('*') ? 1 : 0, letter);
                }
            }
            return json.Append("}").ToString();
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
            string target = button.Split(' ')[0];
            string owner = target.Substring(0, target.LastIndexOf('.'));
            string selector = owner.Contains('[') ? owner.Substring(owner.IndexOf('[') + 1).TrimEnd(']') : null;
            owner = owner.Split('[')[0];
            bool shown = Game.Scene.Roots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true))
                .Any(b => b.GetType().Name == owner && b.isActiveAndEnabled && (selector == null || selector.All(char.IsDigit) || b.gameObject.name == selector));
            Assert.True(shown, owner + " is not on the screen");
            return Run("press " + button);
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
            FieldInfo info = null;
            for (Type type = typeof(T); info == null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            object value = info.GetValue(owner);
            return value as GameObject ?? ((Component)value).gameObject;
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
