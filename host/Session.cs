using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Synonia.Grid;
using UnityEngine;
using UnityEngine.UI;
using BoardGrid = Assets.Scripts.Synonia.Grid.Grid;

namespace Host
{
    /// <summary>
    /// One run of the game, driven by commands as a player would: touches on the board, button
    /// presses, the back key, time passing. The program and the tests share it.
    /// </summary>
    public class Session
    {
        public const float FrameTime = 1f / 30f;

        private readonly string saveFolder;
        private readonly StringWriter launchOutput = new StringWriter();
        private int seed;

        public Session(string saveFolder, int seed)
        {
            this.saveFolder = saveFolder;
            this.seed = seed;
            Launch();
        }

        public Scene Scene { get; private set; }

        /// <summary>
        /// A restart of the program: the saves are written, everything is dropped and the scene
        /// is loaded again from the same save folder.
        /// </summary>
        private void Restart()
        {
            Engine.Quit();
            seed++;
            Launch();
        }

        /// <summary>
        /// Writes the saves, as the program's end does.
        /// </summary>
        public void Quit()
        {
            Engine.Quit();
        }

        /// <summary>
        /// Runs one command line and returns what it printed, the game's own output included. A
        /// failing command prints its error and leaves the session usable.
        /// </summary>
        public string Run(string commandLine)
        {
            string line = commandLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return string.Empty;
            }

            StringWriter output = new StringWriter();
            TakeLaunchOutput(output);
            Capture(output, () => Execute(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), output));
            // A restart leaves its launch's output behind.
            TakeLaunchOutput(output);
            return output.ToString();
        }

        private void Launch()
        {
            Directory.CreateDirectory(saveFolder);
            // What the launch prints comes out with the next command's output.
            Capture(launchOutput, () =>
            {
                Engine.Reset(saveFolder, seed);
                Scene = Scene.Build();
                Scene.Activate();
            });
        }

        private void TakeLaunchOutput(StringWriter output)
        {
            output.Write(launchOutput.ToString());
            launchOutput.GetStringBuilder().Clear();
        }

        private static void Capture(StringWriter output, Action action)
        {
            TextWriter previousOut = Engine.Out;
            TextWriter previousLog = Engine.Log;
            Engine.Out = output;
            // Nested (a restart inside a command), the chatter still goes to the caller's log only.
            Engine.Log = new ErrorLog(output, previousLog is ErrorLog outer ? outer.Rest : previousLog);
            try
            {
                action();
            }
            catch (Exception e)
            {
                e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            finally
            {
                Engine.Out = previousOut;
                Engine.Log = previousLog;
            }
        }

        private void Execute(string[] words, TextWriter output)
        {
            string[] args = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "touch":
                    Touch(args, output);
                    break;
                case "tap":
                    Touch(args.Take(1).ToArray(), output);
                    break;
                case "press":
                    Press(args, output);
                    break;
                case "back":
                    Engine.KeyDown(KeyCode.Escape);
                    Wait(1f);
                    break;
                case "wait":
                    Wait(float.Parse(args[0], CultureInfo.InvariantCulture));
                    break;
                case "pause":
                    Engine.ApplicationPause(true);
                    break;
                case "resume":
                    Engine.ApplicationPause(false);
                    Wait(FrameTime);
                    break;
                case "online":
                    Engine.SetInternetReachable(args[0] == "on");
                    break;
                case "restart":
                    Restart();
                    Wait(6f);
                    output.WriteLine("restarted");
                    break;
                case "print":
                    output.Write(ScreenText.Print(Scene));
                    break;
                default:
                    output.WriteLine("error: unknown command '" + words[0] + "'");
                    break;
            }
        }

        public void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(FrameTime);
            }
        }

        /// <summary>
        /// A drag over board cells given as column,row (row 0 at the bottom): the first tile gets
        /// the pointer down, each next one the pointer entering it, then the button goes up. One
        /// cell is a tap. Afterwards the merge and the refill are let finish.
        /// </summary>
        private void Touch(string[] cells, TextWriter output)
        {
            // Read them all first, so a mistyped cell never leaves the pointer held down.
            int[][] points = cells.Select(c => c.Split(',').Select(n => int.Parse(n, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            if (points.Any(p => p.Length != 2))
            {
                output.WriteLine("error: cells are written column,row");
                return;
            }
            BoardGrid board = Scene.ActiveBoard;
            if (board == null || cells.Length == 0)
            {
                output.WriteLine("error: no board to touch");
                return;
            }
            // A board that has just been dealt is still dropping its tiles in.
            Land(board);
            for (int i = 0; i < cells.Length; i++)
            {
                GridItem item = TileAt(board, points[i][0], points[i][1]);
                if (item == null)
                {
                    output.WriteLine("error: no tile at " + cells[i]);
                    break;
                }
                // The engine hit-tests the pointer in world space, so it is put on the tile.
                Engine.SetMousePosition(item.transform.position);
                if (i == 0)
                {
                    Engine.MouseButtonDown();
                    item.GridItemMouseDown();
                }
                else
                {
                    item.GridItemMouseEnter();
                }
                Engine.Step(FrameTime);
            }
            Engine.MouseButtonUp();
            Engine.Step(FrameTime);
            Settle(board);
        }

        private static GridItem TileAt(BoardGrid board, int column, int row)
        {
            GridItem[,] items = board.GridItems;
            if (items == null || column < 0 || row < 0 || column >= items.GetLength(0) || row >= items.GetLength(1))
            {
                return null;
            }
            GridItem item = items[column, row];
            return item != null && item.Number != 0 ? item : null;
        }

        /// <summary>
        /// A second, then up to three more until every tile has landed and takes touches again.
        /// </summary>
        private void Settle(BoardGrid board)
        {
            Wait(1f);
            // The last lesson's move hands over to the game's board, which is then being dealt.
            Land(Scene.ActiveBoard ?? board);
        }

        /// <summary>
        /// Up to three seconds of frames, until every tile of the board has landed.
        /// </summary>
        private static void Land(BoardGrid board)
        {
            for (int i = 0; i < 90 && Busy(board); i++)
            {
                Engine.Step(FrameTime);
            }
        }

        private static bool Busy(BoardGrid board)
        {
            GridItem[,] items = board.GridItems;
            if (items == null || !board.gameObject.activeInHierarchy)
            {
                return false;
            }
            // The lesson's board is not refilled, so an empty cell there waits for no tile.
            bool refills = board.GetComponent<GridTutorial>() == null;
            foreach (GridItem item in items)
            {
                if ((item == null && refills) || (item != null && !item.IsAvailableToMatch))
                {
                    return true;
                }
            }
            return board.GetComponent<GridInput>().IsBlockInput();
        }

        /// <summary>
        /// press Class[.selector].Method args: calls the public method a button of the scene would
        /// call, on that class's object (an active one first; [n] picks the n-th, [name] the one of
        /// that object name). A Button field instead is clicked: press UIMessagePopup.oneYesButton.
        /// </summary>
        private void Press(string[] args, TextWriter output)
        {
            string target = args[0];
            int dot = target.LastIndexOf('.');
            string className = target.Substring(0, dot);
            string member = target.Substring(dot + 1);
            string selector = null;
            int bracket = className.IndexOf('[');
            if (bracket >= 0)
            {
                selector = className.Substring(bracket + 1, className.Length - bracket - 2);
                className = className.Substring(0, bracket);
            }

            Type type = typeof(Assets.Scripts.Synonia.GameManager).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == className && typeof(MonoBehaviour).IsAssignableFrom(t));
            if (type == null)
            {
                output.WriteLine("error: no class " + className);
                return;
            }
            MonoBehaviour instance = FindInstance(type, selector);
            if (instance == null)
            {
                output.WriteLine("error: no " + className + (selector != null ? "[" + selector + "]" : string.Empty) + " in the scene");
                return;
            }

            if (!instance.isActiveAndEnabled)
            {
                output.WriteLine("note: " + className + " is not on screen");
            }
            string[] values = args.Skip(1).ToArray();
            FieldInfo field = Scene.FindField(type, member);
            if (field != null && field.GetValue(instance) is Button button)
            {
                button.onClick.Invoke();
            }
            else if (!Invoke(instance, member, values))
            {
                output.WriteLine("error: no method " + className + "." + member + " taking " + values.Length + " argument(s) like that");
                return;
            }
            Wait(1f);
        }

        private MonoBehaviour FindInstance(Type type, string selector)
        {
            List<MonoBehaviour> all = Scene.Roots.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true))
                .Where(type.IsInstanceOfType).ToList();
            UnityEngine.Object other = UnityEngine.Object.FindObjectOfType(type);
            if (other != null && !all.Contains(other))
            {
                all.Add((MonoBehaviour)other);
            }
            List<MonoBehaviour> active = all.Where(b => b.isActiveAndEnabled).ToList();
            List<MonoBehaviour> pool = active.Count > 0 ? active : all;
            if (selector == null)
            {
                return pool.FirstOrDefault();
            }
            int index;
            if (int.TryParse(selector, out index))
            {
                return index >= 0 && index < pool.Count ? pool[index] : null;
            }
            return all.FirstOrDefault(b => b.gameObject.name == selector);
        }

        /// <summary>
        /// The first public method of that name whose parameters take the given words.
        /// </summary>
        private static bool Invoke(MonoBehaviour instance, string name, string[] values)
        {
            foreach (MethodInfo method in instance.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != name || parameters.Length != values.Length)
                {
                    continue;
                }
                object[] arguments = new object[values.Length];
                bool fits = true;
                for (int i = 0; i < values.Length && fits; i++)
                {
                    fits = TryConvert(values[i], parameters[i].ParameterType, out arguments[i]);
                }
                if (fits)
                {
                    method.Invoke(instance, arguments);
                    return true;
                }
            }
            return false;
        }

        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    value = text;
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, text, true);
                }
                else if (type == typeof(int) || type == typeof(bool) || type == typeof(float))
                {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The engine's log during a command: script exceptions and errors are shown with the
        /// command's output (first lines only), the chatter is passed on to the log the caller set.
        /// </summary>
        private class ErrorLog : TextWriter
        {
            private readonly TextWriter output;

            public ErrorLog(TextWriter output, TextWriter rest)
            {
                this.output = output;
                Rest = rest;
            }

            public TextWriter Rest { get; }

            public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;

            public override void WriteLine(string value)
            {
                if (value != null && (value.StartsWith("Exception: ") || value.StartsWith("Error: ")))
                {
                    string[] lines = value.Split('\n');
                    output.WriteLine(string.Join(Environment.NewLine, lines.Take(2).Select(l => l.TrimEnd())));
                }
                Rest?.WriteLine(value);
            }
        }
    }
}
