using System;
using System.Collections.Generic;
using System.Text;
using Assets.Base;
using PririRix.TwoForTwo;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The data the scene's inspector would hold, in its plainest working form: tile colours,
    /// the challenge levels, the quest words and the tutorial lesson.
    /// </summary>
    public static class SceneData
    {
        public static readonly string[] QuestWords = { "MERGE", "BOARD", "STARS", "TILES", "CHAIN" };

        // The lesson is a 3x3 board, read column by column from the bottom: the two 2s on the left,
        // merged, drop a 4 next to the 4 of the middle column, and those two make the 8 that ends
        // the lesson. The two 2s at the top right are the wrong pair, which restarts the lesson.
        public static readonly List<int> TutorialNumbers = new List<int> { 2, 2, 32, 4, 16, 64, 32, 2, 2 };
        public const int TutorialTarget = 8;
        public const int TutorialMoves = 2;

        // One look per number 2..2048; two colours each, as the tile prefab has two graphics.
        private static readonly Color[] classicColors =
        {
            new Color(0.93f, 0.89f, 0.85f), new Color(0.93f, 0.88f, 0.78f), new Color(0.95f, 0.69f, 0.47f),
            new Color(0.96f, 0.58f, 0.39f), new Color(0.96f, 0.49f, 0.37f), new Color(0.96f, 0.37f, 0.23f),
            new Color(0.93f, 0.81f, 0.45f), new Color(0.93f, 0.80f, 0.38f), new Color(0.93f, 0.78f, 0.31f),
            new Color(0.93f, 0.77f, 0.25f), new Color(0.93f, 0.76f, 0.18f)
        };

        public static TemplateItem[] Templates(bool winter)
        {
            TemplateItem[] items = new TemplateItem[classicColors.Length];
            for (int i = 0; i < items.Length; i++)
            {
                Color main = winter ? new Color(classicColors[i].b, classicColors[i].g, classicColors[i].r) : classicColors[i];
                Color text = i < 2 ? new Color(0.47f, 0.43f, 0.40f) : Color.white;
                ItemColor[] colors = { new ItemColor(main), new ItemColor(new Color(main.r * 0.8f, main.g * 0.8f, main.b * 0.8f)) };
                items[i] = new TemplateItem(2 << i, text, colors, null);
            }
            return items;
        }

        /// <summary>
        /// 45 levels, the eight kinds in turn, on 5x5, 4x4 and 3x3 boards in turn. Easy, medium
        /// and hard (ids 0-14, 15-29, 30-44) differ in the target number.
        /// </summary>
        public static Challenge[] Challenges()
        {
            Challenge[] levels = new Challenge[45];
            for (int id = 0; id < levels.Length; id++)
            {
                ChallengeType type = (ChallengeType)(id % 8);
                int side = 5 - id % 3;
                int target = 16 << (id / 15);
                int x = 0;
                int y = 0;
                switch (type)
                {
                    case ChallengeType.ReachNumberX:
                        x = target;
                        break;
                    case ChallengeType.ReachNumberXInYMoves:
                        x = target;
                        y = 10;
                        break;
                    case ChallengeType.ReachNumberXInLessThanYSeconds:
                        x = target;
                        y = 60;
                        break;
                    case ChallengeType.JamBoardOnXMoves:
                        y = 15;
                        break;
                    case ChallengeType.JamBoardInLessThanXSeconds:
                        y = 90;
                        break;
                    case ChallengeType.ConnectXAmountOfYNumberInOneMove:
                        x = 3;
                        y = 4;
                        break;
                    case ChallengeType.MoveDownNumberX:
                        x = 64;
                        break;
                }
                levels[id] = new Challenge(type, x, y, new IntVector2(side, side), Board(id, type, side, x, y));
            }
            return levels;
        }

        // A fixed pattern of 2..16 with every fourth cell left to the spawner ("0"), and the
        // tiles the level's kind needs.
        private static string Board(int id, ChallengeType type, int side, int x, int y)
        {
            return BoardJson(side, side, (i, j) =>
            {
                int number = (i * 3 + j * 5 + id) % 4 == 3 ? 0 : 2 << ((i + 2 * j + id) % 4);
                if (type == ChallengeType.ReachNumberX && j == 0 && i < 2)
                {
                    // The bottom left pair merges straight into the target, so a level can be won
                    // in one move.
                    number = x / 2;
                }
                else if (type == ChallengeType.ConnectXAmountOfYNumberInOneMove && i == 0 && j < x)
                {
                    number = y;
                }
                else if (type == ChallengeType.MoveDownNumberX && i == 0 && j == side - 1)
                {
                    number = x;
                }
                return (number, (i + j + id) % 7 == 0, '-');
            });
        }

        /// <summary>
        /// A board as the save system writes it: Desk{i}_{j} the number ("0" = a random tile),
        /// DeskStar{i}_{j} "1" for a star, DeskLetter{i}_{j} one character ('-' = none); i is the
        /// column, j the row with 0 at the bottom.
        /// </summary>
        public static string BoardJson(int columns, int rows, Func<int, int, (int Number, bool Star, char Letter)> cell)
        {
            StringBuilder json = new StringBuilder("{");
            for (int i = 0; i < columns; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    (int number, bool star, char letter) = cell(i, j);
                    json.Append(json.Length > 1 ? "," : string.Empty);
                    json.AppendFormat("\"Desk{0}_{1}\":\"{2}\",\"DeskStar{0}_{1}\":\"{3}\",\"DeskLetter{0}_{1}\":\"{4}\"",
                        i, j, number, star ? 1 : 0, letter);
                }
            }
            return json.Append("}").ToString();
        }
    }
}
