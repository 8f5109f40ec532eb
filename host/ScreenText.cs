/*
 * Turns the live scene into a plain text report, built top to bottom in one StringBuilder: the
 * game state and mode, the logo's texts when it is active, one line per active window or popup,
 * the board as a grid when no menu window covers it, the current challenge, and a closing counters
 * line. Print is the only entry point, and Cell, Counters and Texts each format one part of it.
 * Everything is read from the Scene passed in and from ResourceManager.Instance, and nothing is
 * changed.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using PririRix.TwoForTwo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BoardGrid = Assets.Scripts.Synonia.Grid.Grid;

namespace Host
{
    /// <summary>
    /// What the screen shows, as text: the game state, the open windows and popups with their
    /// texts, the board and the counters of the mode.
    /// </summary>
    public static class ScreenText
    {
        public static string Print(Scene scene)
        {
            StringBuilder text = new StringBuilder();
            ResourceManager rm = ResourceManager.Instance;
            GameMode mode = rm.CurrentGameMode;
            text.AppendLine("state: " + scene.Game.GetGameState().state + "  mode: " + mode);
            if (scene.Logo.activeInHierarchy)
            {
                text.AppendLine("logo: " + string.Join(" | ", Texts(scene.Logo)));
            }

            // The menu screens (windows, not popups) cover the board.
            bool covered = false;
            // Passing false leaves out inactive windows, so a closed window still under the canvas
            // is neither listed nor counted as covering the board.
            foreach (UIWindow window in scene.Canvas.GetComponentsInChildren<UIWindow>(false))
            {
                // Once any non-popup window is seen the flag stays true, but popups alone never
                // hide the board, so a popup over a running game prints both the popup and the
                // board.
                covered |= !(window is UIPopup);
                List<string> texts = Texts(window.gameObject);
                text.Append(window is UIPopup ? "popup " : "window ").Append(window.GetType().Name);
                text.AppendLine(texts.Count > 0 ? ": " + string.Join(" | ", texts) : string.Empty);
                if (window is UIChallenges)
                {
                    // The open count is capped, so the line never reads more than 45/45, whatever
                    // CountOpenChallenges returns.
                    text.AppendLine("  levels open: " + System.Math.Min(rm.Challenges.CountOpenChallenges, 45) + "/45");
                }
            }

            BoardGrid board = scene.ActiveBoard;
            if (board != null && !covered)
            {
                // The array is indexed [column, row], with dimension 0 the width and dimension 1
                // the height, which is why the header prints GetLength(0) first.
                GridItem[,] items = board.GridItems;
                text.AppendLine("board " + items.GetLength(0) + "x" + items.GetLength(1) + ":");
                // Rows run from the highest index down, so row 0 is the last printed line; on a
                // 3x3 board the lines are rows 2, 1, 0.
                for (int row = items.GetLength(1) - 1; row >= 0; row--)
                {
                    for (int column = 0; column < items.GetLength(0); column++)
                    {
                        // Each cell is right aligned in seven characters, so "8*'A" gets three
                        // leading spaces; a longer cell text is not cut and pushes the rest of the
                        // row right.
                        text.Append(Cell(items[column, row]).PadLeft(7));
                    }
                    text.AppendLine();
                }
            }

            // Skipped during the tutorial. CurrentChallengeId is zero based, so id 0 prints as
            // challenge 1.
            if (mode == GameMode.challenges && scene.Game.GetGameState().state != PririRix.TwoForTwo.State.Tutorial)
            {
                text.AppendLine("challenge " + (rm.Challenges.CurrentChallengeId + 1) + ": " + rm.Challenges.CurrentChallenge.Description);
            }
            text.AppendLine(Counters(rm, mode));
            return text.ToString();
        }

        // A number, * for a star, 'X for a quest letter, . for an empty cell.
        private static string Cell(GridItem item)
        {
            if (item == null || item.Number == 0)
            {
                return ".";
            }
            // '-' marks no letter; number 16 with a star and letter A gives "16*'A", and number 4
            // alone gives "4".
            return item.Number + (item.Star ? "*" : string.Empty) + (item.Letter != '-' ? "'" + item.Letter : string.Empty);
        }

        private static string Counters(ResourceManager rm, GameMode mode)
        {
            List<string> parts = new List<string> { "stars: " + rm.Stars };
            bool challenge = mode == GameMode.challenges;
            // Read in every mode, so CurrentChallenge must be available even outside challenges
            // mode, though the type is only used when challenge is true.
            ChallengeType type = rm.Challenges.CurrentChallenge.Type;
            // Score and best are left out only in the two move modes and in challenges; sec60 and
            // sec120 still show them.
            if (mode != GameMode.moves30 && mode != GameMode.moves60 && !challenge)
            {
                parts.Add("score: " + rm.CurrentScore);
                parts.Add("best: " + rm.BestScore);
            }
            if (mode == GameMode.moves30 || mode == GameMode.moves60
                || (challenge && (type == ChallengeType.ReachNumberXInYMoves || type == ChallengeType.JamBoardOnXMoves)))
            {
                parts.Add("moves: " + rm.CountMoves);
            }
            if (mode == GameMode.sec60 || mode == GameMode.sec120
                || (challenge && (type == ChallengeType.ReachNumberXInLessThanYSeconds || type == ChallengeType.JamBoardInLessThanXSeconds)))
            {
                parts.Add("timer: " + rm.CountdownModeTimer);
            }
            if (rm.X2PowerUp.IsUse)
            {
                parts.Add("x2 armed");
            }
            if (rm.HammerPowerUp.IsUse)
            {
                parts.Add("hammer armed");
            }
            // In sec60 with x2 armed this gives for example "stars: 50  score: 120  best: 300
            // timer: 42  x2 armed".
            return string.Join("  ", parts);
        }

        // The texts shown under an object, in the order they are laid out.
        private static List<string> Texts(GameObject root)
        {
            List<string> texts = new List<string>();
            foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>(false))
            {
                string value = graphic is Text label ? label.text : graphic is TMP_Text tmp ? tmp.text : null;
                if (!string.IsNullOrEmpty(value))
                {
                    // Carriage returns are dropped and each newline becomes " / ", so
                    // "Level\r\nDone" becomes "Level / Done" and every text stays on one output
                    // line.
                    texts.Add(value.Replace("\r", string.Empty).Replace("\n", " / "));
                }
            }
            return texts;
        }
    }
}
