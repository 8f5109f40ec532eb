/*
 * Builds, draws and commits a chain of grid tiles that the player drags through. TakeItem appends
 * tiles and draws a segment to the previous one, PlaceAllItemsTo trims the chain back or closes a
 * loop, and a release in Update or Escape/Menu in FixedUpdate commits it through PlaceAllItems,
 * which passes the list to GridMatch.CheckMatch within the current mode's move or time limit. Each
 * physics tick, FixedUpdate stretches a band from the last tile to the pointer, and when the chain
 * length has changed it recomputes the merge value, raises the change event and moves the helper.
 * Three power-up methods spend stars and update costs, missions and analytics.
 */
using System.Collections.Generic;
using DG.Tweening;
using PririRix.TwoForTwo;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridInput : MonoBehaviour, IGridInputEvents
    {
        /// <summary>
        /// Its own LineRenderer draws the band from the last taken tile to the pointer, and its
        /// children are the pooled segments between taken tiles.
        /// </summary>
        [SerializeField] private GameObject _linesGroupGameObject;
        [SerializeField] private GameObject _gridHelperGameObject;
        /// <summary>
        /// Only the z component is read, as the depth of both band endpoints.
        /// </summary>
        [SerializeField] private Vector3 _lineRenderPadding;
        [SerializeField] private GameObject _gridLineGameObject;
        /// <summary>
        /// Overwritten by FixedUpdate and PlaceAllItems with the largest power-of-two multiple of
        /// the first tile's number that does not exceed the chain's total.
        /// </summary>
        [SerializeField] private int _nextNumber;
        [SerializeField] private GameObject _scoreSystemGameObject;
        [SerializeField] private GameObject _dialogsPanelGameObject;
        /// <summary>
        /// When set, each commit blocks input for _blockWhenConvertDelta seconds.
        /// </summary>
        [SerializeField] private bool _blockWhenConvert;
        [SerializeField] private float _blockWhenConvertDelta;

        /// <summary>
        /// Set by BlockInputTo and by PlaceAllItems and cleared by a DOTween delayed call; while
        /// set, TakeItem ignores taps.
        /// </summary>
        private bool _blockInput;
        [SerializeField] private bool _gridHelper;
        [SerializeField] private GridMatch gridMatch;
        /// <summary>
        /// Last tile seen by FixedUpdate, so the helper tweens only when the chain's end tile
        /// changes.
        /// </summary>
        private GridItem lastTakenGridItem;
        /// <summary>
        /// Chain length at the previous FixedUpdate, so the merge value and events are recomputed
        /// once per change rather than every tick.
        /// </summary>
        private int _lastTakenItemsCount;
        /// <summary>
        /// Taken tiles in drag order; index zero is the chain's start and the last element is where
        /// the band begins.
        /// </summary>
        [SerializeField] private List<GridItem> takenGridItemsList = new List<GridItem>();
        private Assets.Scripts.Synonia.Data.SoundManager _soundManager;
        private Assets.Scripts.Synonia.Data.GameSkins _gameSkins;
        GameManager gameManager;

        public event OnStartTakingItems startTakeItem;

        public event OnEndTakingItems endTakeItem;

        public event OnTakeItemEvent takeItem;
        public event OnPlaceItemEvent placeItem;
        public event OnChangeNextItemEvent ChangeNextItemEvent;

        public delegate void OnStartTakingItems(GridItem gridItem);
        public delegate void OnEndTakingItems(GridItem gridItem);
        public delegate void OnTakeItemEvent(GridItem gridItem, int count);
        public delegate void OnPlaceItemEvent(GridItem gridItem, int count);
        /// <summary>
        /// currentNumber is the merge value, currentNumberCount the chain length, nextitemNumber
        /// the next power-of-two step above the total, and maxCurrentNumber that step divided by
        /// the first tile's number.
        /// </summary>
        public delegate void OnChangeNextItemEvent(int currentNumber, int currentNumberCount, int maxCurrentNumber, int nextitemNumber, char letter);

        public int NextNumber
        {
            get { return this._nextNumber; }
        }

        // Use this for initialization
        void Start()
        {
            // TakeItem, PlaceItem and PlaceAllItems use these references, so taking tiles before
            // Start has run would throw.
            _soundManager = FindObjectOfType<Assets.Scripts.Synonia.Data.SoundManager>();
            _gameSkins = FindObjectOfType<Assets.Scripts.Synonia.Data.GameSkins>();
            gameManager = FindObjectOfType<GameManager>();
        }

        /// <summary>
        /// Blocks input for 0.2 seconds per unit, so a value of 3 blocks it for 0.6 seconds.
        /// </summary>
        public void BlockInputTo(int maximumYDelta)
        {
            Debug.Log("Input block to: " + 0.2f * maximumYDelta + " second");
            this._blockInput = true;
            DOVirtual.DelayedCall(0.2f * maximumYDelta, delegate { this._blockInput = false; });
        }

        public int TakenItemsSize()
        {
            return this.takenGridItemsList.Count;
        }

        public GridItem LastTakenItemOrNull()
        {
            if (this.takenGridItemsList.Count >= 1)
            {
                return this.takenGridItemsList[this.takenGridItemsList.Count - 1];
            }
            else
            {
                return null;
            }
        }

        public GridItem FirstTakenGameObject()
        {
            if (this.takenGridItemsList.Count != 0)
            {
                return this.takenGridItemsList[0];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the live list, so a caller's changes alter the chain itself.
        /// </summary>
        public List<GridItem> GetTakenGameObjects()
        {
            return takenGridItemsList;
        }

        public bool IsBlockInput()
        {
            return this._blockInput;
        }

        public GameObject PenultimateTakenItemOrNull()
        {
            if (this.takenGridItemsList.Count >= 2)
            {
                return this.takenGridItemsList[this.takenGridItemsList.Count - 2].gameObject;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Either closes a loop or trims the chain back to gridItem. A loop needs at least four
        /// tiles, gridItem must be the first one, and the last tile must sit in the same row or
        /// column as it at most one cell away. Otherwise tiles after gridItem are removed from the
        /// end: with five tiles and gridItem at index 2, indices 4 and 3 go and three remain. If
        /// gridItem is not in the list, IndexOf gives -1 and every tile is removed.
        /// </summary>
        public void PlaceAllItemsTo(GridItem gridItem)
        {
            var start = takenGridItemsList.IndexOf(gridItem);
            var end = takenGridItemsList.Count;
            if (end >= 4 && start == 0)
            {
                var lastItem = takenGridItemsList[takenGridItemsList.Count - 1];
                if ((Mathf.Abs(lastItem.GridPositionIntVector2.x - gridItem.GridPositionIntVector2.x) <= 1 &&
                    Mathf.Abs(lastItem.GridPositionIntVector2.y - gridItem.GridPositionIntVector2.y) == 0) ||
                    (Mathf.Abs(lastItem.GridPositionIntVector2.x - gridItem.GridPositionIntVector2.x) == 0 &&
                    Mathf.Abs(lastItem.GridPositionIntVector2.y - gridItem.GridPositionIntVector2.y) <= 1))
                {
                    // Passing false makes the loop-closing commit keep the first tile (index zero)
                    // in CheckMatch.
                    PlaceAllItems(false);
                    return;
                }
            }
            for (var i = end - 1; i > start; i--)
            {
                // PlaceItem runs before RemoveAt, so its count is the chain length after the
                // removal: removing index 4 of five reports 4.
                PlaceItem(takenGridItemsList[i], true);
                takenGridItemsList.RemoveAt(i);
            }
            // All segments are despawned and redrawn from the trimmed list rather than removing
            // only the trailing ones.
            ClearGridLinesGroup();
            GenerateGridLines();
        }

        /// <summary>
        /// While input is blocked the tile is dropped. Nothing here checks adjacency, number or
        /// repeats, so a tile passed twice is appended twice.
        /// </summary>
        public void TakeItem(GridItem gridItem)
        {
            if (_blockInput)
            {
                return;
            }

            // An empty chain makes this the first tile, so the start event fires before the tile
            // is added.
            if (!LastTakenItemOrNull())
            {
                OnStartTakeItem(gridItem);
            }

            if (LastTakenItemOrNull())
            {
                // The segment is drawn before the Add, so the previous last tile is its start
                // point.
                GenerateLine(LastTakenItemOrNull(), gridItem);
            }

            this.takenGridItemsList.Add(gridItem);
            // The count is the chain length including the new tile, and the take sound uses the
            // same value.
            OnTakeItem(gridItem, this.takenGridItemsList.Count);

            _soundManager.PlayTakeItemSound(this.takenGridItemsList.Count);

            // The band takes the colour of the current skin's template for the new tile's number
            // and the material of its main renderer.
            Color lineColor = ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(gridItem.GetComponent<GridItem>().Number).MainColor;
            _linesGroupGameObject.GetComponent<LineRenderer>().material = gridItem.MainRenderer.material;
            _linesGroupGameObject.GetComponent<LineRenderer>().SetColors(lineColor, lineColor);
        }

        /// <summary>
        /// Clears the tile's drag flag; only with withEvent does it play the take sound and raise
        /// the place event with the current length minus one.
        /// </summary>
        public void PlaceItem(GridItem gridItem, bool withEvent)
        {
            gridItem.Drag = false;
            if (withEvent)
            {
                _soundManager.PlayTakeItemSound(takenGridItemsList.Count - 1);
                OnPlaceItem(gridItem, this.takenGridItemsList.Count - 1);
            }
        }

        /// <summary>
        /// Draws one segment per neighbouring pair, so n tiles give n - 1 segments.
        /// </summary>
        private void GenerateGridLines()
        {
            if (this.takenGridItemsList.Count >= 2)
            {
                for (int i = 1; i < this.takenGridItemsList.Count; i++)
                {
                    GenerateLine(this.takenGridItemsList[i - 1], this.takenGridItemsList[i]);
                }
            }
        }

        private void GenerateLine(GridItem firstGridItem, GridItem secondGridItem)
        {
            if (!firstGridItem || !secondGridItem)
            {
                Debug.LogWarning("One of parameters in null");
                return;
            }

            // Segments come from the TrashMan pool and go back to it in ClearGridLinesGroup.
            GameObject gridLineObject = TrashMan.spawn(_gridLineGameObject, Vector3.zero, Quaternion.identity);
            gridLineObject.transform.SetParent(_linesGroupGameObject.transform);

            gridLineObject.GetComponent<LineRenderer>().SetVertexCount(2);

            gridLineObject.GetComponent<LineRenderer>().SetPosition(0, firstGridItem.transform.position);
            gridLineObject.GetComponent<LineRenderer>().SetPosition(1, secondGridItem.transform.position);

            gridLineObject.GetComponent<LineRenderer>().material = firstGridItem.MainRenderer.material;

            // Like the band, each segment is coloured by the skin template for its first tile's
            // number.
            Color lineColor = ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(firstGridItem.GetComponent<GridItem>().Number).MainColor;
            gridLineObject.GetComponent<LineRenderer>().SetColors(lineColor, lineColor);
        }

        /// <summary>
        /// Scans every cell of the sibling Grid's two-dimensional array, skipping empty cells, and
        /// releases each tile still marked as dragged, with no sound or event.
        /// </summary>
        public void UnDraggAllItems()
        {
            for (int i = 0; i < GetComponent<Grid>().GridItems.GetLength(0); i++)
            {
                for (int j = 0; j < GetComponent<Grid>().GridItems.GetLength(1); j++)
                {
                    if (GetComponent<Grid>().GridItems[i, j] != null && GetComponent<Grid>().GridItems[i, j].GetComponent<GridItem>().Drag)
                    {
                        PlaceItem(GetComponent<Grid>().GridItems[i, j], false);
                    }
                }
            }
        }

        // The one-frame release is read every frame here: a frame may run no physics step, and
        // FixedUpdate would then miss it and leave the chain taken.
        private void Update()
        {
            if (Input.GetMouseButtonUp(0))
            {
                PlaceAllItems(true);
            }
        }

        private void FixedUpdate()
        {
            if (this.takenGridItemsList.Count == 0)
            {
                // Hides the band while nothing is taken.
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(0);
            }

            if (this.takenGridItemsList.Count != 0)
            {
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(2);
                // set begin of last takenItem
                Vector3 lastItemPosition = this.takenGridItemsList[takenGridItemsList.Count - 1].transform.position;
                // Both endpoints take the padding depth, so the band keeps a set depth whatever
                // the tile or camera depth is.
                lastItemPosition.z = _lineRenderPadding.z;
                _linesGroupGameObject.GetComponent<LineRenderer>().SetPosition(0, lastItemPosition);
                // set end as screen position
                Vector3 screenToWorldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                screenToWorldMousePosition.z = _lineRenderPadding.z;
                _linesGroupGameObject.GetComponent<LineRenderer>().SetPosition(1, screenToWorldMousePosition);
            }
            else
            {
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(0);
            }

            // The chain is committed on Escape or Menu, or when the list was emptied elsewhere
            // since the last tick, as Update commits it on release. Passing true makes the merge
            // count all tiles but the one released on.
            if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu) || (_lastTakenItemsCount != takenGridItemsList.Count && takenGridItemsList.Count == 0))
            {
                PlaceAllItems(true);
            }

            if (this.takenGridItemsList.Count != 0)
            {
                if (_lastTakenItemsCount != takenGridItemsList.Count)
                {
                    // The loop adds the first tile's number once per remaining tile, so the total
                    // is that number times the chain length.
                    int maxValue = takenGridItemsList[0].Number;
                    for (int i = 0; i < takenGridItemsList.Count - 1; i++)
                    {
                        maxValue += takenGridItemsList[0].Number;
                    }

                    int nextValue = takenGridItemsList[0].Number;
                    // Doubles from the first tile's number until it passes the total. With a first
                    // number of 2 and three tiles, the total is 6 and the loop runs 2, 4, 8, so
                    // the merge value is 4, maxCurrentNumber is 4 and nextitemNumber is 8.
                    for (; nextValue <= maxValue; nextValue *= 2) { }

                    this._nextNumber = nextValue / 2;
                    OnChangeNextItem(nextValue / 2, this.takenGridItemsList.Count,
                    nextValue / takenGridItemsList[0].Number, nextValue, takenGridItemsList[0].Letter);

                    if (_gridHelper)
                    {
                        // On the first tile the helper jumps straight to it; later it moves over
                        // 0.2 seconds whenever the end tile changes.
                        if (takenGridItemsList.Count == 1)
                        {
                            _gridHelperGameObject.transform.position = takenGridItemsList[takenGridItemsList.Count - 1].transform.position;
                        }

                        if (takenGridItemsList[takenGridItemsList.Count - 1] != lastTakenGridItem)
                        {
                            _gridHelperGameObject.transform.DOMove(takenGridItemsList[takenGridItemsList.Count - 1].transform.position, 0.2f);
                        }

                        // A single tile has nothing to merge into, so the helper shows 0 until a
                        // second tile is taken.
                        if (takenGridItemsList.Count != 1)
                        {
                            _gridHelperGameObject.GetComponent<GridItemHelper>().SetNextItem(nextValue / 2);
                        }
                        else
                        {
                            _gridHelperGameObject.GetComponent<GridItemHelper>().SetNextItem(0);
                        }
                    }

                    // Records the length and end tile so the block above runs again only after the
                    // next take or trim.
                    _lastTakenItemsCount = takenGridItemsList.Count;

                    lastTakenGridItem = takenGridItemsList[takenGridItemsList.Count - 1];
                }
            }
            else
            {
                _lastTakenItemsCount = 0;
            }
        }

        void Convert()
        {
        }

        /// <summary>
        /// With an empty chain this does nothing. One tile is released without a match check. With
        /// two or more, the merge value is computed as in FixedUpdate and CheckMatch receives the
        /// chain, the value and the index of the tile that stays.
        /// </summary>
        public void PlaceAllItems(bool last)
        {
            if (takenGridItemsList.Count != 0)
            {
                if (_gridHelper)
                {
                    _gridHelperGameObject.GetComponent<GridItemHelper>().SetNextItem(0);
                }
                // Cleared so the next chain's first FixedUpdate treats its end tile as new and
                // moves the helper.
                lastTakenGridItem = null;

                if (this._blockWhenConvert)
                {
                    this._blockInput = true;
                    DOVirtual.DelayedCall(this._blockWhenConvertDelta, delegate { this._blockInput = false; });
                }
                if (this.takenGridItemsList.Count >= 2)
                {
                    _soundManager.PlaySound("LineDone");
                    int stayItemId = 0;
                    // The last tile stays on a normal release and the first one otherwise.
                    if (last)
                        stayItemId = takenGridItemsList.Count - 1;

                    int numberCount = takenGridItemsList[0].Number;
                    for (int i = 0; i < takenGridItemsList.Count - 1; i++)
                    {
                        numberCount += takenGridItemsList[0].Number;
                    }

                    int nextValue = takenGridItemsList[0].Number;
                    for (; nextValue <= numberCount; nextValue *= 2) { }
                    this._nextNumber = nextValue / 2;

                    // The tutorial state always checks the match, whatever the mode's move or time
                    // limit.
                    if (gameManager.GetGameState().state == State.Tutorial)
                    {
                        gridMatch.CheckMatch(takenGridItemsList, NextNumber, stayItemId);
                    }
                    else
                    {
                        // Modes and challenges counted in moves check the match only while moves
                        // remain; at zero the game ends with NoMoves instead.
                        if (ResourceManager.Instance.CurrentGameMode == GameMode.moves30 
                                || ResourceManager.Instance.CurrentGameMode == GameMode.moves60 
                                || (ResourceManager.Instance.CurrentGameMode == GameMode.challenges 
                                        && (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInYMoves 
                                                || ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardOnXMoves)))
                        {
                            if(ResourceManager.Instance.CountMoves > 0)
                            {
                                gridMatch.CheckMatch(takenGridItemsList, NextNumber, stayItemId);
                            }
                            else
                            {
                                gameManager.GameOver(GameManager.GameOverType.NoMoves);
                            }
                        }
                        else if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60
                                || ResourceManager.Instance.CurrentGameMode == GameMode.sec120
                                || (ResourceManager.Instance.CurrentGameMode == GameMode.challenges 
                                     && (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInLessThanYSeconds 
                                             || ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)))
                        {
                            if (ResourceManager.Instance.CountdownModeTimer > 0)
                            {
                                gridMatch.CheckMatch(takenGridItemsList, NextNumber, stayItemId);
                            }
                            else
                            {
                                gameManager.GameOver(GameManager.GameOverType.TimeEnded);
                            }
                        }
                        else
                        {
                            gridMatch.CheckMatch(takenGridItemsList, NextNumber, stayItemId);
                        }
                    }
                }
                // CheckMatch was given this same list object, and it is emptied as soon as
                // CheckMatch returns.
                takenGridItemsList.Clear();
                UnDraggAllItems();
                ClearGridLinesGroup();
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(0);
                // The list was cleared above, so LastTakenItemOrNull yields null and the end event
                // receives null.
                OnEndTakeItem(LastTakenItemOrNull());
            }
        }

        private void BlockInputAfterConvert()
        {
            int y = 0;
            foreach (GridItem gridItem in this.takenGridItemsList)
            {
                if (y < gridItem.GetComponent<GridItem>().GridPositionIntVector2.y)
                {
                    y = gridItem.GetComponent<GridItem>().GridPositionIntVector2.y;
                }
            }

            y = 5 - y;

            BlockInputTo(y + 1);
        }

        private void ClearGridLinesGroup()
        {
            int count = _linesGroupGameObject.transform.childCount;
            // Iterating from the last index keeps the remaining indices valid if despawning
            // detaches a child.
            for (int i = count - 1; i >= 0; i--)
            {
                TrashMan.despawn(_linesGroupGameObject.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Doubles the tile's number and sets its letter to '-'. The cost is read before Apply and
        /// UpCost, so the stars spent are the price before it rises, and the hammer, x2 and shuffle
        /// costs all go up.
        /// </summary>
        public void X2PowerUp(GridItem item)
        {
            int cost = ResourceManager.Instance.X2PowerUp.Cost;
            item.ConvertToNext(item.Number * 2);
            item.Letter = '-';
            GetComponent<GridMatch>().PowerUpConvertToNext(item);
            ResourceManager.Instance.X2PowerUp.IsUse = false;
            ResourceManager.Instance.X2PowerUp.Apply();
            ResourceManager.Instance.Stars -= cost;
            ResourceManager.Instance.HammerPowerUp.UpCost();
            ResourceManager.Instance.X2PowerUp.UpCost();
            ResourceManager.Instance.ShufflePowerUp.UpCost();

            // The booster mission check is skipped in the sec60 and sec120 modes.
            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(MissionTypeVerification.Booster, (int)MissionsTypeBoosters.X2PowerUp);
            }

            GameAnalytics.Instance.TrackPowerUpUse("x2");
            DeltaDNAAnalytics.Instance.TrackPowerUpUsed(ResourceManager.Instance, "x2");
            DeltaDNAAnalytics.Instance.TrackSpentCoins(ResourceManager.Instance, cost, "x2", "power up");
        }

        /// <summary>
        /// Same flow as X2PowerUp, but GridMatch removes the tile, and the stars are deducted
        /// before Apply.
        /// </summary>
        public void HammerPowerUp(GridItem item)
        {
            int cost = ResourceManager.Instance.HammerPowerUp.Cost;
            GetComponent<GridMatch>().PowerUpRemoveItem(item);
            ResourceManager.Instance.HammerPowerUp.IsUse = false;
            ResourceManager.Instance.Stars -= cost;
            ResourceManager.Instance.HammerPowerUp.Apply();
            ResourceManager.Instance.HammerPowerUp.UpCost();
            ResourceManager.Instance.X2PowerUp.UpCost();
            ResourceManager.Instance.ShufflePowerUp.UpCost();

            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(MissionTypeVerification.Booster, (int)MissionsTypeBoosters.HammerPowerUp);
            }

            GameAnalytics.Instance.TrackPowerUpUse("hammer");
            DeltaDNAAnalytics.Instance.TrackPowerUpUsed(ResourceManager.Instance, "hammer");
            DeltaDNAAnalytics.Instance.TrackSpentCoins(ResourceManager.Instance, cost, "hammer", "power up");
        }

        /// <summary>
        /// Shuffles the sibling Grid and deducts the cost, but raises no power-up costs, calls no
        /// Apply and sends only the spent-coins analytics event.
        /// </summary>
        public void ShufflePowerUp()
        {
            int cost = ResourceManager.Instance.ShufflePowerUp.Cost;
            GetComponent<Grid>().ShuffleElements();
            ResourceManager.Instance.Stars -= cost;

            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(MissionTypeVerification.Booster, (int)MissionsTypeBoosters.ShufflePowerUp);
            }

            DeltaDNAAnalytics.Instance.TrackSpentCoins(ResourceManager.Instance, cost, "shuffle", "power up");
        }

        protected virtual void OnTakeItem(GridItem takenGridItem, int count)
        {
            // Copying the event to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation; the other raisers follow the
            // same pattern.
            OnTakeItemEvent handler = takeItem;

            if (handler != null)
            {
                handler(takenGridItem, count);
            }
        }

        protected virtual void OnPlaceItem(GridItem gridItem, int count)
        {
            OnPlaceItemEvent handler = placeItem;

            if (handler != null)
            {
                handler(gridItem, count);
            }
        }

        protected virtual void OnChangeNextItem(int currentNumber, int currentNumberCount, int maxCurrentNumber, int nextitemNumber, char letter)
        {
            OnChangeNextItemEvent handler = ChangeNextItemEvent;

            if (handler != null)
            {
                handler(currentNumber, currentNumberCount, maxCurrentNumber, nextitemNumber, letter);
            }
        }

        protected virtual void OnStartTakeItem(GridItem gridItem)
        {
            OnStartTakingItems handler = startTakeItem;

            if (handler != null)
            {
                handler(gridItem);
            }
        }

        protected virtual void OnEndTakeItem(GridItem gridItem)
        {
            OnEndTakingItems handler = endTakeItem;

            if (handler != null)
            {
                handler(gridItem);
            }
        }
    }
}
