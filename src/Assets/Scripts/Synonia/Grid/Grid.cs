/*
 * Runs the board of a number-merging grid game, where each cell holds a GridItem with a number, an
 * optional star and an optional letter. Items are taken from a pool in CreateItem, fall into empty
 * cells below them after removals, and new items are spawned from an extra row above the top.
 * Every settled board is turned into a string dictionary and pushed onto a history kept in
 * ResourceManager's GameEnvironment. Undo, reload, refresh and shuffle all rebuild the board from
 * that history. Game-over and hint checks scan neighbouring cells for equal numbers, and the
 * animation work is handed to listeners through events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Base;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Items;
using DG.Tweening;
using PririRix.TwoForTwo;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Synonia.Grid
{
    public class Grid : MonoBehaviour, IGridEvents
    {
        /// <summary>
        /// The roll in CheckNeedToGenerateItemsSpaces is Random.Range(0, 100) &lt;= 5, so 6 of the
        /// 100 possible values (0 to 5) give a star, about 6%.
        /// </summary>
        const int CHANCE_GENERATION_STAR = 5;

        #region SerializeField
        [SerializeField] private GameObject _gridAnimationsGameObject;
        /// <summary>
        /// Grid size: x is the number of columns and y the number of rows; row 0 is the bottom,
        /// because falling items move to lower y.
        /// </summary>
        [SerializeField] private IntVector2 sizeGrid;
        /// <summary>
        /// A quest letter appears when Random.Range(0, SpawnRateLetters) returns 0, so with 80 the
        /// chance is 1 in 80 for each eligible spawn.
        /// </summary>
        public int SpawnRateLetters = 80;
        [SerializeField] private Vector2 _itemsPaddingVector2;
        [SerializeField] private Vector2 _gridPaddingVector2;
        [SerializeField] private GameObject _gridItemsGroupGameObject;
        [SerializeField] private bool moveToCenterOnStart;
        [SerializeField] private float _deltaTimeColumnItemAdd = 0.3f;
        [SerializeField] private GridMatch gridMatch;
        [SerializeField] private GameManager gameManager;
        [SerializeField] private GameSkins gameSkins;

        #endregion

        /// <summary>
        /// Has one row more than gridItems; the extra row at index sizeGrid.y is the spawn point
        /// that new items fall from.
        /// </summary>
        private Vector2[,] gridItemPositions;
        /// <summary>
        /// Indexed [column, row]; a null slot means the cell is empty and waiting to be filled.
        /// </summary>
        private GridItem[,] gridItems;

        #region Properties

        public GridItem[,] GridItems { get { return gridItems; } }

        #endregion

        #region Game Over Debug

        [SerializeField] bool _generateStartField;
        /// <summary>
        /// When set, CheckGameOver always reports game over and GetCountPaths always returns 0.
        /// </summary>
        [SerializeField] bool _gameOverDebug;

        #endregion

        #region Hint Props
        /// <summary>
        /// Time of the last hint check or match; Update measures its 12-second idle interval from
        /// here.
        /// </summary>
        private float hintTime;
        #endregion

        /// <summary>
        /// Any non-zero value makes every item created by CreateItem a star, whatever star flag the
        /// caller passes.
        /// </summary>
        public int SpawnRateStars;


        ResourceManager rm;

        void Awake()
        {
            rm = ResourceManager.Instance;
        }

        /// <summary>
        /// Subscribes to the X2 power-up toggle so the board can mark which items the power-up may
        /// target.
        /// </summary>
        void OnEnable()
        {
            ResourceManager.Instance.X2PowerUp.OnChangeIsUse += X2PowerUp_OnChangeIsUse;
        }


        void OnDisable()
        {
            // The IsNull check lets the handler be skipped when the ResourceManager is already
            // gone during teardown, so Instance is not touched then.
            if (!ResourceManager.IsNull)
                ResourceManager.Instance.X2PowerUp.OnChangeIsUse -= X2PowerUp_OnChangeIsUse;
        }

        void Update()
        {
            // Runs once every 12 seconds of idle time; hintTime is reset at the end whether or not
            // a hint fired, so hints do not repeat every frame.
            if (Time.time > hintTime + 12)
            {
                if (!gameManager.IsGameOver)
                {
                    // GetCountPaths counts each equal pair twice, so 6 or fewer means at most 3
                    // possible matches remain.
                    if (GetCountPaths() <= 6)
                    {
                        if (ResourceManager.Instance.Stars - ResourceManager.Instance.X2PowerUp.Cost >= 0)
                        {
                            // Integer Random.Range excludes its upper bound, so a random hint
                            // index of 0, 1 or 2 is sent.
                            if (OnNeedAnimPowerUpHint != null)
                                OnNeedAnimPowerUpHint(UnityEngine.Random.Range(0, 3));
                        }
                        else
                        {
                            if (ResourceManager.Instance.Undo.Count > 0)
                            {
                                if (OnNeedAnimPowerUpHint != null)
                                    OnNeedAnimPowerUpHint((int)CustomHint.Undo);
                            }
                        }
                    }
                }



                hintTime = Time.time;
            }
        }

        /// <summary>
        /// Builds a world position for every cell, including the spawn row. For example, with
        /// _itemsPaddingVector2.x = 0.1, column 2 gets local x = 2 + 0.1 * 2 = 2.2, before it is
        /// shifted by the grid's transform and _gridPaddingVector2.
        /// </summary>
        void GenerateGridItemsPositions()
        {
            gridItemPositions = new Vector2[sizeGrid.x, sizeGrid.y + 1];

            for (int x = 0; x < sizeGrid.x; x++)
            {
                for (int y = 0; y < sizeGrid.y + 1; y++)
                {
                    gridItemPositions[x, y] = new Vector2(x + _itemsPaddingVector2.x * x, y + _itemsPaddingVector2.y * y);

                    if (moveToCenterOnStart)
                    {
                        // The shift uses only the padding times half the grid size, not the whole
                        // cell span.
                        gridItemPositions[x, y] = gridItemPositions[x, y] - new Vector2(_itemsPaddingVector2.x * sizeGrid.x / 2, _itemsPaddingVector2.y * sizeGrid.y / 2);
                    }

                    gridItemPositions[x, y] = gridItemPositions[x, y] + new Vector2(transform.position.x, transform.position.y);
                    gridItemPositions[x, y] = gridItemPositions[x, y] + _gridPaddingVector2;
                }
            }
        }

        /// <summary>
        /// Takes an item from the pool, registers it at (x, y) and sets its number, star and
        /// letter. It then asks listeners to animate it falling from the spawn row, reports
        /// number-based achievements and raises the tracked maximum. deltaY and beforeItems are
        /// passed through to the fall animation.
        /// </summary>
        void CreateItem(int x, int y, int number, bool star, int deltaY, int beforeItems, bool generatedOnStart, bool isNeedGenerateLetter = false, char letter = '-')
        {
            // Pool
            GameObject gridItemGameObject = TrashMan.spawn(rm.Skins.CurrentSkin.ItemPrefab.gameObject);

            gridItemGameObject.transform.SetParent(_gridItemsGroupGameObject.transform);

            // A pooled object may still carry tweens from its earlier use; killing them keeps an
            // old move from pulling the item away from its new cell.
            gridItemGameObject.transform.DOKill();

            GridItem gridItem = gridItemGameObject.GetComponent<GridItem>();

            GridItems[x, y] = gridItem;
            gridItem.Grid = this;
            gridItem.GridInputEvents = GetComponent<GridInput>();
            gridItem.GridSpawnerEvents = GetComponent<GridSpawner>();
            gridItem.GridPositionIntVector2 = new IntVector2(x, y);

            // ResetItem runs before any field is set, so the values assigned below are not wiped
            // by the reset.
            gridItem.ResetItem();

            gridItem.Number = number;

            gridItem.Star = SpawnRateStars == 0 ? star : true;

            // New items stay unavailable to matching while they animate in.
            gridItem.IsAvailableToMatch = false;

            // Quest letters are only rolled outside the timed and challenge modes, only when the
            // caller asks for one, and only while the daily quest is in progress; every other path
            // keeps the passed letter.
            if (rm.CurrentGameMode != GameMode.sec60 && rm.CurrentGameMode != GameMode.sec120 && rm.CurrentGameMode != GameMode.challenges)
            {
                if (isNeedGenerateLetter && rm.DailyQuest.State == DailyQuestState.InProgress)
                {
                    if (UnityEngine.Random.Range(0, SpawnRateLetters) == 0)
                        gridItem.Letter = rm.DailyQuest.CurrentLetter;
                    else
                        gridItem.Letter = letter;
                }
                else
                {
                    gridItem.Letter = letter;
                }
            }
            else
            {
                gridItem.Letter = letter;
            }

            // The spawn position is always the top spawn row of column x, so every item animates
            // down from above the grid.
            OnFadeItemFromSpawn(gridItemPositions[x, sizeGrid.y], GridItems[x, y], deltaY, beforeItems);

            // Achievements fire only on the exact numbers listed, so values between them report
            // nothing.
            if (ResourceManager.Instance.CurrentGameMode != GameMode.challenges)
            {
                if (number == 128)
                    GameServicesIntegration.Instance.ReportAchievement("YOUR_ACHIEVEMENT_ID_128");
                if (number == 512)
                    GameServicesIntegration.Instance.ReportAchievement("YOUR_ACHIEVEMENT_ID_512");
                if (number == 256)
                    GameServicesIntegration.Instance.ReportAchievement("YOUR_ACHIEVEMENT_ID_256");
                if (number == 1024)
                    GameServicesIntegration.Instance.ReportAchievement("YOUR_ACHIEVEMENT_ID_1024");
                if (number == 2048)
                    GameServicesIntegration.Instance.ReportAchievement("YOUR_ACHIEVEMENT_ID_2048");
                if (number == 16384)
                    GameServicesIntegration.Instance.ReportAchievement("YOUR_ACHIEVEMENT_ID_16384");
            }


            // CurrMaxElement only grows here; ClearField resets it to 0 so a rebuilt board can
            // work it out again.
            if (gridMatch != null)
            {
                if (gridMatch.CurrMaxElement < number)
                {
                    gridMatch.CurrMaxElement = number;
                }
            }
        }

        /// <summary>
        /// Lets items in column x fall onto whatever is below them. The scan runs from the bottom
        /// up, so each item is checked after the items beneath it have settled. For example, with
        /// items at y=0 and y=3 and nothing between them, the item at y=3 gets a delta of 2 and
        /// moves to y=1.
        /// </summary>
        void CheckAllItemsInColumnHaveGround(int x)
        {
            for (int y = 0; y < sizeGrid.y; y++)
            {
                if (GridItems[x, y] == null) continue;

                int GroundDelta = GetGridItemGroundDelta(GridItems[x, y]);

                if (GroundDelta == 0) continue;

                int positionFadeY = y - GroundDelta;

                // The fall animation starts before the array is updated; listeners get the item
                // together with its target row.
                OnFadeItem(GridItems[x, y], positionFadeY, false);

                // The item moves to its new slot and its stored position is updated to match, so
                // later lookups and removals stay in step with the array.
                GridItems[x, positionFadeY] = GridItems[x, y];
                GridItems[x, positionFadeY].GridPositionIntVector2 = new IntVector2(x, positionFadeY);
                GridItems[x, y] = null;
            }

        }

        /// <summary>
        /// Counts the empty cells directly below the item until the first occupied one or the
        /// bottom edge. An item on row 0 returns 0 at once.
        /// </summary>
        int GetGridItemGroundDelta(GridItem gridItem)
        {
            int x = gridItem.GridPositionIntVector2.x;

            if (gridItem.GridPositionIntVector2.y == 0)
            {
                return 0;
            }

            int count = 0;

            for (int pos = gridItem.GridPositionIntVector2.y - 1; pos >= 0; pos--)
            {
                if (gridItems[x, pos] != null)
                {
                    return count;
                }
                else
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Spawns new items into the empty cells at the top of column x, which is where the gaps
        /// end up after the column has settled.
        /// </summary>
        void CheckNeedToGenerateItemsSpaces(int x)
        {
            int enptySpaces = 0;

            for (int i = 0; i < sizeGrid.y; i++)
            {
                if (gridItems[x, i] == null)
                {
                    enptySpaces++;
                }
            }

            int beforeItems = 0;

            if (enptySpaces > 0)
            {
                // Fills from the lowest empty cell upward. With 5 rows and 2 gaps, the first new
                // item goes to y=3 with deltaY 3 and beforeItems 0, and the second to y=4 with
                // deltaY 2 and beforeItems 1.
                for (int i = enptySpaces; i > 0; i--)
                {
                    int y = sizeGrid.y - i;

                    // The grid is checked again on every spawn, so a quest letter placed earlier
                    // in this loop stops a second one from being rolled.
                    bool isLetterOnGrid = GetLetterOnGrid().Equals('-') ? false : true;

                    bool starBool = false;

                    // The move-limited modes never spawn stars.
                    if (rm.CurrentGameMode != GameMode.moves30 &&
                        rm.CurrentGameMode != GameMode.moves60)
                    {
                        if (UnityEngine.Random.Range(0, 100) <= CHANCE_GENERATION_STAR)
                        {
                            starBool = true;
                        }
                    }

                    CreateItem(x, y, GetComponent<GridSpawner>().GenerateNextNumber(), starBool, gridItems.GetLength(1) - y + 1, beforeItems, false, !isLetterOnGrid);

                    beforeItems++;
                }

            }
        }

        /// <summary>
        /// Returns a letter other than '-' found on the grid, or '-' when no item holds a letter.
        /// </summary>
        char GetLetterOnGrid()
        {
            char gridLetter = '-';

            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int j = 0; j < gridItems.GetLength(1); j++)
                {
                    if (gridItems[i, j] != null)
                    {
                        GridItem gridItem = gridItems[i, j];

                        if (gridItem != null)
                        {
                            if (!gridItem.Letter.Equals('-'))
                            {
                                gridLetter = gridItem.Letter;
                                break;
                            }
                        }
                    }
                }
            }

            return gridLetter;
        }

        /// <summary>
        /// Ends the game when no two neighbouring cells share a number.
        /// </summary>
        public void CheckGameOverAfterClick()
        {
            if (CheckGameOver())
            {
                gameManager.GameOver(GameManager.GameOverType.NoMatchPath);
            }
        }

        public Vector2[,] GetGridItemPositions()
        {
            return gridItemPositions;
        }

        /// <summary>
        /// Removes takenGridItem, while listeners get removeGridItem as the item it is removed
        /// toward. The array slot is cleared at once, but the object goes back to the pool only
        /// after 0.3 s, which leaves time for the removal animation.
        /// </summary>
        public void RemoveItem(GridItem takenGridItem, GridItem removeGridItem)
        {
            OnRemoveItem(takenGridItem, removeGridItem);

            TrashMan.despawnAfterDelay(takenGridItem.gameObject, 0.3f);

            GridItems[takenGridItem.GridPositionIntVector2.x, takenGridItem.GridPositionIntVector2.y] = null;
        }

        public void RemoveItem(GridItem removeGridItem)
        {
            OnRemoveItem(removeGridItem, null);

            TrashMan.despawnAfterDelay(removeGridItem.gameObject, 0.3f);

            GridItems[removeGridItem.GridPositionIntVector2.x, removeGridItem.GridPositionIntVector2.y] = null;
        }

        /// <summary>
        /// Settles each listed column and then refills it. The refill is skipped while a
        /// GridTutorial component is present, so the tutorial board keeps its gaps.
        /// </summary>
        public void CheckAllItemsInColumnsHaveGround(List<int> needToCheckColumns)
        {
            for (int i = 0; i < needToCheckColumns.Count; i++)
            {
                CheckAllItemsInColumnHaveGround(needToCheckColumns[i]);

                //check tutorial
                if (!GetComponent<GridTutorial>())
                {
                    CheckNeedToGenerateItemsSpaces(needToCheckColumns[i]);
                }
            }
        }

        /// <summary>
        /// Runs after a match has settled: it checks for game over, saves the board to history,
        /// restarts the idle-hint timer and then notifies listeners.
        /// </summary>
        public void ItemMatchComplete(List<int> needToCheckColumns)
        {
            // Check Game Over

            if (CheckGameOver())
            {
                gameManager.GameOver(GameManager.GameOverType.NoMatchPath);
            }

            // Saving happens after the game-over check; GridItemsToDictionary runs the check again
            // to fill in the IsGameOver entry.
            GridStateSave();

            hintTime = Time.time;

            if (OnItemMatched != null)
                OnItemMatched();
        }

        #region Interface IGridEvents
        public event Action OnItemMatched;

        public delegate void OnRemoveItemEvent(GridItem gridItemGameObject, GridItem removeToGameObject);
        public event OnRemoveItemEvent RemoveItemEvent;
        /// <summary>
        /// The handler is copied to a local first, so a listener that unsubscribes between the null
        /// check and the call cannot cause a null call.
        /// </summary>
        protected virtual void OnRemoveItem(GridItem gridItem, GridItem removeToGridItem)
        {
            OnRemoveItemEvent handler = RemoveItemEvent;
            if (handler != null) handler(gridItem, removeToGridItem);
        }

        public delegate void OnFadeItemEvent(GridItem gridItemGameObject, int endY, bool resetItem);
        public event OnFadeItemEvent FadeItemEvent;
        protected virtual void OnFadeItem(GridItem griditemgameobject, int endY, bool resetItem)
        {
            OnFadeItemEvent handler = FadeItemEvent;
            if (handler != null) handler(griditemgameobject, endY, resetItem);
        }

        public delegate void OnConvertItemEvent(GridItem convertedGridItem);
        public event OnConvertItemEvent ConvertItemEvent;
        protected virtual void OnConvertItem(GridItem convertedGridItem)
        {
            OnConvertItemEvent handler = ConvertItemEvent;
            if (handler != null) handler(convertedGridItem);
        }

        public delegate void OnFadeItemFromSpawnEvent(Vector2 spawnPositionVector2, GridItem fadeToGameObject, int deltaY, int beforeY);
        public event OnFadeItemFromSpawnEvent FadeItemFromSpawnEvent;
        /// <summary>
        /// When nothing listens, no animation runs and the item is left wherever the pool placed
        /// it; only a log line is written.
        /// </summary>
        protected virtual void OnFadeItemFromSpawn(Vector2 spawnpositionvector2, GridItem fadetogameobject, int deltaY, int beforeY)
        {
            OnFadeItemFromSpawnEvent handler = FadeItemFromSpawnEvent;

            if (handler != null)
                handler(spawnpositionvector2, fadetogameobject, deltaY, beforeY);
            else
            {
                Debug.Log("Handler is null");
            }
        }

        #endregion

        /// <summary>
        /// Turns a matched item into its upgraded form: it advances the tutorial if one is present,
        /// notifies listeners, removes the star, reports number-based achievements and records the
        /// best cell number for the current mode.
        /// </summary>
        public void ConvertItem(GridItem gridItemGameObject)
        {

            if (GetComponent<GridTutorial>())
            {
                GetComponent<GridTutorial>()
                    .CheckTutorialIsComplite(gridItemGameObject.GridPositionIntVector2);
            }

            OnConvertItem(gridItemGameObject);

            // The star is cleared after listeners are notified, so they still see the star flag as
            // it was before the conversion.
            gridItemGameObject.Star = false;

            int bestNum = gridItemGameObject.Number;

            if (ResourceManager.Instance.CurrentGameMode != GameMode.challenges)
            {
                if (bestNum == 128)
                    GameServicesIntegration.Instance.ReportAchievement(
                        "YOUR_ACHIEVEMENT_ID_128");
                if (bestNum == 512)
                    GameServicesIntegration.Instance.ReportAchievement(
                        "YOUR_ACHIEVEMENT_ID_512");
                if (bestNum == 256)
                    GameServicesIntegration.Instance.ReportAchievement(
                        "YOUR_ACHIEVEMENT_ID_256");
                if (bestNum == 1024)
                    GameServicesIntegration.Instance.ReportAchievement(
                        "YOUR_ACHIEVEMENT_ID_1024");
                if (bestNum == 2048)
                    GameServicesIntegration.Instance.ReportAchievement(
                        "YOUR_ACHIEVEMENT_ID_2048");
                if (bestNum == 16384)
                    GameServicesIntegration.Instance.ReportAchievement(
                        "YOUR_ACHIEVEMENT_ID_16384");
            }

            ResourceManager.Instance.SetBestCellNum(bestNum, ResourceManager.Instance.CurrentGameMode);
        }

        /// <summary>
        /// Starts a new board: it clears the old items, stores the new size and padding, and
        /// records the empty board as the first history entry. The cells are filled 0.3 s later by
        /// GenerateStartFieldCallback.
        /// </summary>
        public void GenerateStartField(IntVector2 sizeGrid, Vector2 gridPadding)
        {
            ClearField();

            this.sizeGrid = sizeGrid;

            _gridPaddingVector2 = gridPadding;

            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];

            GenerateGridItemsPositions();

            // The board is empty at this point, so the saved entry has "0" for every number, and
            // IsGameOver is "0" because CheckGameOver returns false on empty cells.
            ResourceManager.Instance.GameEnvironment.AddGridState(GridItemsToDictionary(GridItems));

            DOVirtual.DelayedCall(0.3f, GenerateStartFieldCallback);
        }

        /// <summary>
        /// Builds a board from a flat list in column-major order: cell (i, j) takes numbersList[i *
        /// sizeGrid.y + j]. The list must hold at least x * y numbers. This overload keeps the
        /// current sizeGrid and does not clear existing items first.
        /// </summary>
        public void GenerateStartField(List<int> numbersList)
        {           
            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];
            GenerateGridItemsPositions();

            int k = 0;

            for (int i = 0; i < sizeGrid.x; i++)
            {
                for (int j = 0; j < sizeGrid.y; j++)
                {
                    CreateItem(i, j, numbersList[k], false, gridItems.GetLength(1) - j + 2, j, true);

                    k++;
                }
            }
        }

        /// <summary>
        /// Undo: rebuilds the board from the history entry before the current one. Both entries are
        /// then removed and the rebuilt board is saved again, so the history ends up one entry
        /// shorter.
        /// </summary>
        public void RevertToPrevState()
        {
            if (ResourceManager.Instance.GameEnvironment.CountGridStates == 0) return;

            ClearField();

            Dictionary<string, string> currGrid = ResourceManager.Instance.GameEnvironment.GetCurrentGridState();
            Dictionary<string, string> prevGrid = ResourceManager.Instance.GameEnvironment.GetPrevGridState();

            // Finds a letter in the current state; the break only leaves the inner loop, so the
            // outer scan keeps going.
            string currLetter = "-";

            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int j = 0; j < GridItems.GetLength(1); j++)
                {

                    string key = "DeskLetter" + i + "_" + j;

                    if (!currGrid.ContainsKey(key)) continue;

                    if (!currGrid[key].Equals("-"))
                    {
                        currLetter = currGrid[key];
                        break;
                    }
                }
            }


            string prevLetter = "-";
            string keyLetter = string.Empty;

            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int j = 0; j < GridItems.GetLength(1); j++)
                {

                    string key = "DeskLetter" + i + "_" + j;

                    if (!prevGrid.ContainsKey(key)) continue;

                    if (!prevGrid[key].Equals("-"))
                    {
                        prevLetter = prevGrid[key];
                        keyLetter = key;
                        break;
                    }
                }
            }

            // When the previous state's letter differs from the current one, it is blanked before
            // the rebuild. For example, if the previous state held 'A' and the current one holds
            // '-', the restored board has no letter.
            if (!prevLetter.Equals(currLetter) && !keyLetter.Equals(string.Empty))
            {
                prevGrid[keyLetter] = "-";
            }


            CreateFieldFromDictionary(prevGrid);

            ResourceManager.Instance.GameEnvironment.RemoveGridState(currGrid);
            ResourceManager.Instance.GameEnvironment.RemoveGridState(prevGrid);

            // The rebuilt board is pushed as the new current entry, so the next undo steps back
            // from it.
            GridStateSave();
        }

        /// <summary>
        /// Fills every empty cell with a new number once the start delay has passed, then saves the
        /// full board to history.
        /// </summary>
        public void GenerateStartFieldCallback()
        {
            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int j = 0; j < GridItems.GetLength(1); j++)
                {
                    if (GridItems[i, j] == null)
                        CreateItem(i, j, GetComponent<GridSpawner>().GenerateNextNumber(), false, GridItems.GetLength(1) - j, j, false);
                }
            }

            GridStateSave();
        }

        /// <summary>
        /// Pairs a number with its letter, so shuffling moves the two together.
        /// </summary>
        struct NumLetter
        {
            public int number;
            public char letter;
            public NumLetter(int number, char letter) { this.number = number; this.letter = letter; }
        }

        public event Action OnChangeGridState;

        /// <summary>
        /// Carries the index of the hint animation to play: 0 to 2 when the player can afford the
        /// X2 power-up, or CustomHint.Undo when only undo is available.
        /// </summary>
        public event Action<int> OnNeedAnimPowerUpHint;

        /// <summary>
        /// Rearranges every number below 32 in sorted order across the cells that hold such
        /// numbers; larger numbers stay where they are. The history is cleared first, so undo
        /// cannot go back past a shuffle. Every cell must be occupied, because each item is
        /// dereferenced.
        /// </summary>
        public void ShuffleElements()
        {
            ResourceManager.Instance.GameEnvironment.ClearGridStates();

            List<NumLetter> numbers = new List<NumLetter>();

            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int j = 0; j < GridItems.GetLength(1); j++)
                {
                    GridItem gridItem = GridItems[i, j];

                    int number = gridItem.Number;

                    // Only numbers below 32 join the shuffle pool; the items themselves are not
                    // moved between cells.
                    if (number < 32)
                        numbers.Add(new NumLetter(gridItem.Number, gridItem.Letter));

                    gridItem.KillFadeTweens();
                    gridItem.gameObject.SetActive(true);
                    gridItem.IsAvailableToMatch = true;
                    // Every item, including those that keep their number, is activated, made
                    // matchable and sent through its shuffle animation to its own cell position.
                    gridItem.Shuffle(gridItemPositions[i, j]);
                }
            }

            // Sorts ascending by number. List.Sort is not stable, so items with equal numbers but
            // different letters may swap letters.
            numbers.Sort((NumLetter a, NumLetter b) =>
                {
                    if (a.number > b.number)
                    {
                        return 1;
                    }
                    else if (a.number < b.number)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                });



            // Writes the sorted values back after 0.5 s, in the same column-major order used to
            // collect them. For example, the numbers 8, 2, 4 in the first eligible cells become 2,
            // 4, 8.
            DOVirtual.DelayedCall(0.5f, () =>
                {
                    int k = 0;

                    for (int i = 0; i < GridItems.GetLength(0); i++)
                    {
                        for (int j = 0; j < GridItems.GetLength(1); j++)
                        {
                            GridItem gridNumItem = GridItems[i, j];

                            if (gridNumItem.Number < 32)
                            {
                                gridNumItem.Number = numbers[k].number;
                                gridNumItem.Letter = numbers[k].letter;
                                k++;
                            }
                        }
                    }
                });

            // The board is saved only after the new values are in place, while the change event
            // fires at once.
            DOVirtual.DelayedCall(1.2f, GridStateSave);

            if (OnChangeGridState != null)
                OnChangeGridState();
        }

        /// <summary>
        /// Called when the X2 power-up is toggled. While it is on, items at or above the current
        /// maximum are blocked from it; when it is off, every item is allowed again.
        /// </summary>
        void X2PowerUp_OnChangeIsUse(bool isUse)
        {            
            if (GridItems == null) return;
            
            if (isUse)
            {
                for (int i = 0; i < GridItems.GetLength(0); i++)
                {
                    for (int j = 0; j < GridItems.GetLength(1); j++)
                    {
                        GridItem item = GridItems[i, j];

                        if (item != null)
                        {
                            // Only blocking happens here; items below the maximum keep whatever
                            // availability they already had.
                            if (item.Number >= gridMatch.CurrMaxElement)
                            {
                                item.SetAvailableToX2PowerUp(false);
                            }
                        }
                    }
                }
            } else
            {
                for (int i = 0; i < GridItems.GetLength(0); i++)
                {
                    for (int j = 0; j < GridItems.GetLength(1); j++)
                    {
                        GridItem item = GridItems[i, j];

                        if (item != null)
                        {
                            item.SetAvailableToX2PowerUp(true);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the board from the current history entry at a new size and padding, without
        /// adding a history entry and without raising OnChangeGridState.
        /// </summary>
        public void RefreshField(IntVector2 sizeGrid, Vector2 gridPadding)
        {
            ClearField();

            this.sizeGrid = sizeGrid;

            _gridPaddingVector2 = gridPadding;

            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];

            GenerateGridItemsPositions();

            Dictionary<string, string> gridValues = ResourceManager.Instance.GameEnvironment.GetCurrentGridState();

            CreateFieldFromDictionary(gridValues);
        }

        /// <summary>
        /// Returns every item to the pool and empties the array, keeping its size. Nothing happens
        /// if the array was never allocated.
        /// </summary>
        public void ClearField()
        {
            if (gridItems == null) return;

            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int j = 0; j < gridItems.GetLength(1); j++)
                {
                    if (gridItems[i, j] != null)
                        TrashMan.despawn(gridItems[i, j].gameObject);

                    gridItems[i, j] = null;
                }
            }

            // The maximum is reset so that CreateItem works it out again from the numbers of the
            // rebuilt board.
            if (gridMatch != null)
                gridMatch.CurrMaxElement = 0;
        }

        /// <summary>
        /// Returns true only when every cell is filled, no number is 0, and no two orthogonally
        /// adjacent cells hold the same number. The counters add up over the whole scan, so the
        /// check at the last cell covers the entire board. For example, a single equal pair
        /// anywhere keeps differentNeighbourCount below neighbourCount.
        /// </summary>
        bool CheckGameOver()
        {
            bool isGameOver = false;

            int neighbourCount = 0;
            int differentNeighbourCount = 0;

            if (_gameOverDebug) return true;

            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int j = 0; j < gridItems.GetLength(1); j++)
                {

                    // A gap or an unset number means items are still spawning, so the game is
                    // never over in that state.
                    if (gridItems[i, j] == null)
                        return false;
                    
                    if (gridItems[i, j].Number == 0)
                        return false;


                    if (i > 0)
                    {
                        ++neighbourCount;

                        if (gridItems[i - 1, j] == null)
                            return false;

                        if (gridItems[i - 1, j].Number != gridItems[i, j].Number)
                        {
                            differentNeighbourCount++;
                        }
                    }

                    if (j > 0)
                    {
                        ++neighbourCount;

                        if (gridItems[i, j - 1] == null)
                            return false;

                        if (gridItems[i, j - 1].Number != gridItems[i, j].Number)
                        {
                            differentNeighbourCount++;
                        }
                    }

                    if (i < gridItems.GetLength(0) - 1)
                    {
                        ++neighbourCount;

                        if (gridItems[i + 1, j] == null)
                            return false;

                        if (gridItems[i + 1, j].Number != gridItems[i, j].Number)
                        {
                            differentNeighbourCount++;
                        }
                    }

                    if (j < gridItems.GetLength(1) - 1)
                    {
                        ++neighbourCount;

                        if (gridItems[i, j + 1] == null)
                            return false;

                        if (gridItems[i, j + 1].Number != gridItems[i, j].Number)
                        {
                            differentNeighbourCount++;
                        }
                    }

                    isGameOver = differentNeighbourCount == neighbourCount;
                   
                }
            }

            return isGameOver;
        }

        /// <summary>
        /// Counts equal orthogonal neighbours. Each equal pair is found from both cells, so one
        /// pair adds 2. It returns the count so far at the first empty or zero cell, and 0 when the
        /// debug flag is set or the grid is missing.
        /// </summary>
        int GetCountPaths()
        {
            int count = 0;

            if (_gameOverDebug || gridItems == null) return count;

            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int j = 0; j < gridItems.GetLength(1); j++)
                {

                    if (gridItems[i, j] == null)
                        return count;

                    if (gridItems[i, j].GetComponent<GridItem>().Number == 0)
                        return count;

                    if (i > 0 && gridItems[i - 1, j] != null && gridItems[i - 1, j].GetComponent<GridItem>().Number == gridItems[i, j].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }

                    if (j > 0 && gridItems[i, j - 1] != null && gridItems[i, j - 1].GetComponent<GridItem>().Number == gridItems[i, j].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }

                    if (i < gridItems.GetLength(0) - 1 && gridItems[i + 1, j] != null && gridItems[i + 1, j].GetComponent<GridItem>().Number == gridItems[i, j].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }

                    if (j < gridItems.GetLength(1) - 1 && gridItems[i, j + 1] != null && gridItems[i, j + 1].GetComponent<GridItem>().Number == gridItems[i, j].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }

                }
            }

            return count;
        }

        /// <summary>
        /// Hands the board to GridAnimations for the game-over effect, but only when an animation
        /// object has been assigned.
        /// </summary>
        public void GameOverAnimation()
        {
            if (_gridAnimationsGameObject)
            {
                _gridAnimationsGameObject.GetComponent<GridAnimations>().GameOverAnimation(GridItems);
            }
        }


        #region PersistentGridState

        /// <summary>
        /// Pushes the board onto the history unless it matches the current top entry when both are
        /// turned into strings; OnChangeGridState fires only when something is pushed. Tutorial
        /// boards are never saved.
        /// </summary>
        void GridStateSave()
        {
            if (GetComponent<GridTutorial>()) return;

            Dictionary<string, string> currGridState = GridItemsToDictionary(GridItems);

            if (ResourceManager.Instance.GameEnvironment.CountGridStates > 0)
            {
                if (!GridStateToString(currGridState).Equals(GridStateToString(ResourceManager.Instance.GameEnvironment.GetCurrentGridState())))
                {
                    ResourceManager.Instance.GameEnvironment.AddGridState(currGridState);
                    if (OnChangeGridState != null)
                        OnChangeGridState();
                }
            }
            else
            {
                ResourceManager.Instance.GameEnvironment.AddGridState(currGridState);
                if (OnChangeGridState != null)
                    OnChangeGridState();
            }
        }

        /// <summary>
        /// Joins the entries as key|value; pairs in enumeration order, for example
        /// "Desk0_0|4;DeskStar0_0|0;DeskLetter0_0|-;", so two boards can be compared as plain
        /// strings.
        /// </summary>
        string GridStateToString(Dictionary<string, string> grid)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (KeyValuePair<string, string> pair in grid)
            {
                stringBuilder.Append(pair.Key + "|" + pair.Value + ";");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes three keys per cell, such as Desk1_2 for the number, DeskStar1_2 as "1" or "0",
        /// and DeskLetter1_2 as a single character. An empty cell is written as "0", "0" and "-".
        /// An IsGameOver flag is added at the end.
        /// </summary>
        Dictionary<string, string> GridItemsToDictionary(GridItem[,] items)
        {
            Dictionary<string, string> gridStateDictionary = new Dictionary<string, string>();

            for (int i = 0; i < items.GetLength(0); i++)
            {
                for (int j = 0; j < items.GetLength(1); j++)
                {
                    GridItem gridItem = items[i, j];

                    if (items[i, j] != null)
                    {
                        gridStateDictionary.Add("Desk" + i + "_" + j, gridItem.Number.ToString());
                        gridStateDictionary.Add("DeskStar" + i + "_" + j, gridItem.Star ? "1" : "0");
                        gridStateDictionary.Add("DeskLetter" + i + "_" + j, gridItem.Letter.ToString());
                    }
                    else
                    {
                        gridStateDictionary.Add("Desk" + i + "_" + j, "0");
                        gridStateDictionary.Add("DeskStar" + i + "_" + j, "0");
                        gridStateDictionary.Add("DeskLetter" + i + "_" + j, "-");
                    }

                }
            }

            gridStateDictionary.Add("IsGameOver", CheckGameOver() ? "1" : "0");


            return gridStateDictionary;
        }

        /// <summary>
        /// Rebuilds the board from the current history entry at a given size and padding, then
        /// notifies listeners, unlike RefreshField.
        /// </summary>
        public void Load(IntVector2 sizeGrid, Vector2 gridPadding)
        {
            ClearField();

            this.sizeGrid = sizeGrid;

            _gridPaddingVector2 = gridPadding;

            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];

            GenerateGridItemsPositions();

            Dictionary<string, string> currGrid = ResourceManager.Instance.GameEnvironment.GetCurrentGridState();

            CreateFieldFromDictionary(currGrid);

            if (OnChangeGridState != null)
                OnChangeGridState();
        }

        /// <summary>
        /// Fills only the empty cells from the dictionary. A missing number key gives a newly
        /// generated number, a missing star key gives no star, and a missing letter key gives '-'.
        /// A stored "0" marks an empty cell and is replaced with a new number.
        /// </summary>
        void CreateFieldFromDictionary(Dictionary<string, string> gridValues)
        {
            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int j = 0; j < gridItems.GetLength(1); j++)
                {
                    if (gridItems[i, j] == null)
                    {
                        string key = "Desk" + i + "_" + j;
                        string keyStar = "DeskStar" + i + "_" + j;
                        string keyLetter = "DeskLetter" + i + "_" + j;

                        int num = GetComponent<GridSpawner>().GenerateNextNumber();
                        bool star = false;
                        char letter = '-';

                        if (gridValues.ContainsKey(key))
                        {
                            // Convert.ToInt32 throws on text that is not a number, and
                            // Convert.ToChar below throws unless the value is exactly one
                            // character.
                            num = Convert.ToInt32(gridValues[key]);
                        }

                        if (gridValues.ContainsKey(keyStar))
                        {
                            star = gridValues[keyStar].Equals("1");
                        }

                        if (gridValues.ContainsKey(keyLetter))
                        {
                            letter = Convert.ToChar(gridValues[keyLetter]);
                        }

                        if (num == 0)
                            num = GetComponent<GridSpawner>().GenerateNextNumber();

                        // isNeedGenerateLetter is false, so restored items keep their saved letter
                        // and never roll a new quest letter.
                        CreateItem(i, j, num, star, gridItems.GetLength(1) - j + 2, j, true, false, letter);
                    } else
                    {
                        Debug.Log("Is Null");
                    }
                }
            }
        }

        #endregion

        #region Cheats
        /// <summary>
        /// Cheat that doubles every number on the board by round-tripping through the saved-state
        /// dictionary and rebuilding it. An empty cell stays "0" and is refilled with a new number.
        /// </summary>
        public void DoublesDots()
        {
            Dictionary<string, string> dictGrid = GridItemsToDictionary(GridItems);

            List<string> keys = new List<string>(dictGrid.Keys);

            foreach (string key in keys)
            {
                // The IsGameOver entry is doubled as well, but CreateFieldFromDictionary never
                // reads it.
                if (!key.Contains("DeskStar") && !key.Contains("DeskLetter"))
                {
                    dictGrid[key] = (Convert.ToInt32(dictGrid[key]) * 2).ToString();
                }

            }

            ClearField();
            CreateFieldFromDictionary(dictGrid);
        }


        #endregion
    }
}
