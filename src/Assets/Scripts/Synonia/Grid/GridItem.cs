/*
 * Models one grid cell that shows a number or a letter and turns pointer presses and hovers into
 * take requests sent to an IGridInputEvents handler. A press either starts a chain or hands the
 * cell to the X2 or hammer power-up when one is armed. Hovering over other cells while dragging
 * extends the chain, either with an adjacent equal cell or with a whole straight run of equal
 * cells in one step. The grid and the input handler come in through setters and must be set before
 * input arrives; GameManager is looked up in Awake. Each cell's Drag flag is read by other cells
 * while they check a run.
 */
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using PririRix.TwoForTwo;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridItem : MonoBehaviour
    {
        /// <summary>
        /// True once this cell has been pressed or taken during the current drag. OnMouseUp and
        /// ResetItem clear it. A hover on a cell with this flag set never takes it again.
        /// </summary>
        private bool _drag;
        private bool _match;
        private bool isAvailableToMatch = true;
        /// <summary>
        /// When false, GridItemMouseDown ignores the cell entirely, including normal taking and the
        /// hammer, and the not-available overlay is shown.
        /// </summary>
        private bool isAvailableToX2PowerUp = true;
        [SerializeField]
        private GameObject container;
        [SerializeField]
        private SpriteRenderer[] graphics;
        [SerializeField]
        private TextMeshPro numberText;

        [SerializeField]
        private GameObject _starGameObject;

        [SerializeField]
        private GameObject _notAvailableGameObject;

        [SerializeField]
        private CircleCollider2D circleCollider;

        private bool _star;
        private int _number;
        private bool isShuffle;
        /// <summary>
        /// '-' means no letter. The Letter setter and GridMatch both treat this value as "nothing
        /// to show or count".
        /// </summary>
        private char letter = '-';

        [SerializeField]
        private Assets.Base.IntVector2 _gridPositionIntVector2;

        private Grid grid;

        private IGridInputEvents _gridInputEvents;

        private IGridSpawnerEvents _gridSpawnerEvents;

        private GameManager gameManager;

        public SpriteRenderer MainRenderer
        {
            // The first renderer in graphics, so the array must not be empty.
            get { return graphics[0]; }
        }

        public bool IsAvailableToMatch
        {
            get { return isAvailableToMatch; }
            set
            {
                // During the tutorial every assignment is forced to true, so no cell can be locked
                // out there. The getter depends on gameManager, which Awake sets.
                if (gameManager.GetGameState().state == State.Tutorial)
                {
                    isAvailableToMatch = true;
                }
                else
                {
                    isAvailableToMatch = value;
                }
            }
        }

        public bool IsAvailableToX2PowerUp
        {
            get { return isAvailableToX2PowerUp; }
        }

        public GameObject StarGameObject
        {
            get { return _starGameObject; }
        }

        public bool Star
        {
            get { return _star; }
            set
            {
                _star = value;

                if (_star)
                {
                    _starGameObject.SetActive(true);
                }
                else
                {
                    _starGameObject.SetActive(false);
                }
            }
        }

        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                // Zero marks an empty cell. It hides the visuals and disables the collider so the
                // cell gets no mouse events. Any other value shows the cell, writes the formatted
                // number and restyles it from the current skin.
                if (Number == 0)
                {
                    container.SetActive(false);
                    if (_number != 0)
                        return;
                    circleCollider.enabled = false;
                }
                else
                {
                    container.SetActive(true);
                    circleCollider.enabled = true;
                    numberText.text = Helpers.FormatGameNumber(_number);
                    UpdateCurrentTemplate();
                }
            }
        }

        public char Letter
        {
            get { return letter; }
            set
            {
                letter = value;
                // Only a real letter overwrites the text. Setting Number later writes the number
                // back over it, so Letter has to be set after Number for the letter to stay.
                if (!letter.Equals('-')) numberText.text = letter.ToString();
            }
        }

        public bool Drag
        {
            get { return _drag; }
            set { _drag = value; }
        }

        public void Shuffle(Vector2 defaultPos)
        {
            isShuffle = true;
            // Both tweens start now, but the second waits 0.6 s. The cell moves to (0,-2) over 0.4
            // s, pauses, then returns over 0.4 s. Input stays blocked until the return ends, about
            // 1.0 s in total.
            transform.DOMove(new Vector2(0f, -2f), 0.4f);
            transform.DOMove(defaultPos, 0.4f).SetDelay(0.6f).OnComplete(() => { isShuffle = false; });
        }

        public Assets.Base.IntVector2 GridPositionIntVector2
        {
            get
            {
                return _gridPositionIntVector2;
            }
            set
            {
                _gridPositionIntVector2 = value;
            }
        }

        public Grid Grid
        {
            set { grid = value; }
        }

        public IGridInputEvents GridInputEvents
        {
            set
            {
                _gridInputEvents = value;
            }
        }

        public IGridSpawnerEvents GridSpawnerEvents
        {
            get
            {
                return _gridSpawnerEvents;
            }
            set
            {
                _gridSpawnerEvents = value;
            }
        }

        /// <summary>
        /// Assigned by other grid code. KillFadeTweens stops the first two if they are playing.
        /// </summary>
        public Sequence FadeFromSpawnSequence { get; internal set; }
        public Sequence FadeToSequence { get; internal set; }
        public Sequence TakeItemSequence { get; internal set; }

        void Awake()
        {
            gameManager = FindObjectOfType<GameManager>();
        }

        private void Start()
        {
            // Runs the value back through the setter so the star object matches the field on
            // startup.
            Star = Star;
        }

        public void ResetItem()
        {
            Number = 0;
            Star = false;
            _drag = false;
        }

        public void OnItemDragStart()
        {
            _drag = true;
        }

        public void GridItemMouseDown()
        {
            // Only the Play and Tutorial states accept presses.
            if (gameManager.GetGameState().state != State.Play)
            {
                if (gameManager.GetGameState().state != State.Tutorial)
                {
                    return;
                }
            }

            if (isShuffle)
                return;

            if (_gridInputEvents.IsBlockInput())
                return;

            if (!isAvailableToX2PowerUp)
                return;

            // The game-over check after a click runs only when no power-up is armed.
            if (!ResourceManager.Instance.X2PowerUp.IsUse && !ResourceManager.Instance.HammerPowerUp.IsUse)
                grid.CheckGameOverAfterClick();

            // If both power-ups are armed, X2 wins.
            if (ResourceManager.Instance.X2PowerUp.IsUse)
            {
                X2PowerUp();
            }
            else if (ResourceManager.Instance.HammerPowerUp.IsUse)
            {
                HammerPowerUp();
            }
            else
            {
                // Set before the availability check, so even a press that takes nothing marks this
                // cell as dragging.
                _drag = true;

                if (IsAvailableToMatch)
                {
                    GridItem lastOrNull = _gridInputEvents.LastTakenItemOrNull();
                    // An empty chain starts with this cell. Otherwise the cell must be
                    // orthogonally next to the last taken cell and hold the same number, with both
                    // cells available.
                    if (lastOrNull == null)
                    {
                        _gridInputEvents.TakeItem(this);
                    }
                    else if (this.CheckNeighborhood(lastOrNull) && this.CheckSimilar(lastOrNull))
                    {
                        _gridInputEvents.TakeItem(this);
                    }
                }
            }
        }

        private void X2PowerUp()
        {
            _gridInputEvents.X2PowerUp(this);
        }

        private void HammerPowerUp()
        {
            _gridInputEvents.HammerPowerUp(this);
        }

        public void GridItemMouseEnter()
        {
            if (gameManager.GetGameState().state != State.Play)
            {
                if (gameManager.GetGameState().state != State.Tutorial)
                {
                    return;
                }
            }

            if (isShuffle)
                return;

            if (_gridInputEvents.IsBlockInput())
                return;

            // A hover on a cell already in the drag with a non-empty chain goes to
            // PlaceAllItemsTo. The check just below then ends the method because _drag is true.
            if (_gridInputEvents.TakenItemsSize() != 0 && _drag)
            {
                _gridInputEvents.PlaceAllItemsTo(this);
            }

            if (_drag)
                return;

            // The implicit bool test below is false both for null and for a destroyed Unity
            // object.
            GridItem lastOrNull = _gridInputEvents.LastTakenItemOrNull();
            GridItem firstTakenItem = _gridInputEvents.FirstTakenGameObject();
            if (lastOrNull)
            {
                if (CheckNeighborhood(lastOrNull))
                {
                    // Compares against the first taken cell, which sets the chain's value. The
                    // !_drag test always passes here because of the early return above.
                    if (CheckSimilar(firstTakenItem) && _gridInputEvents.TakenItemsSize() != 0 && !_drag)
                    {
                        TakeItem();
                    }
                }
                else
                {
                    // The cell is not adjacent. If it equals the last taken cell and shares its
                    // row or column, the code tries to take the whole straight run between them.
                    // At most one of the four direction blocks applies. A diagonal or equal
                    // position matches none, and nothing is taken.
                    if (CheckSimilar(lastOrNull))
                    {
                        if (lastOrNull.GridPositionIntVector2.x == this.GridPositionIntVector2.x)
                            if (lastOrNull.GridPositionIntVector2.y < this.GridPositionIntVector2.y)
                            {
                                // First pass, with the last cell included, checks every cell
                                // against the first taken cell. Any mismatch, or any dragged cell
                                // other than the last one, aborts before anything is taken.
                                for (int y = lastOrNull.GridPositionIntVector2.y; y <= this.GridPositionIntVector2.y; ++y)
                                {
                                    if (!this.CheckSimilar(grid.GridItems[this.GridPositionIntVector2.x, y], firstTakenItem))
                                        return;
                                    if (grid.GridItems[this.GridPositionIntVector2.x, y].Drag)
                                    {
                                        if (grid.GridItems[this.GridPositionIntVector2.x, y] != lastOrNull)
                                            return;
                                    }
                                }

                                // Second pass starts one past the last cell, so cells are taken in
                                // order along the line. For last (2,1) and this (2,4), it checks
                                // y=1..4 and then takes (2,2), (2,3), (2,4).
                                for (int y = lastOrNull.GridPositionIntVector2.y + 1; y <= this.GridPositionIntVector2.y; ++y)
                                {
                                    this.TakeItemIfSimilar(grid.GridItems[this.GridPositionIntVector2.x, y], firstTakenItem);
                                }
                            }

                        if (lastOrNull.GridPositionIntVector2.x == this.GridPositionIntVector2.x)
                            if (lastOrNull.GridPositionIntVector2.y > this.GridPositionIntVector2.y)
                            {
                                for (int y = lastOrNull.GridPositionIntVector2.y; y >= this.GridPositionIntVector2.y; --y)
                                {
                                    if (!this.CheckSimilar(grid.GridItems[this.GridPositionIntVector2.x, y], firstTakenItem))
                                        return;
                                    if (grid.GridItems[this.GridPositionIntVector2.x, y].Drag)
                                    {
                                        if (grid.GridItems[this.GridPositionIntVector2.x, y] != lastOrNull)
                                            return;
                                    }
                                }

                                // Same run-taking downward: for last (2,4) and this (2,1), it
                                // takes (2,3), (2,2), (2,1).
                                for (int y = lastOrNull.GridPositionIntVector2.y - 1; y >= this.GridPositionIntVector2.y; --y)
                                {
                                    this.TakeItemIfSimilar(grid.GridItems[this.GridPositionIntVector2.x, y], firstTakenItem);
                                }

                            }

                        if (lastOrNull.GridPositionIntVector2.y == this.GridPositionIntVector2.y)
                            if (lastOrNull.GridPositionIntVector2.x > this.GridPositionIntVector2.x)
                            {
                                // In the row cases the loop variable named y steps along x.
                                for (int y = lastOrNull.GridPositionIntVector2.x; y >= this.GridPositionIntVector2.x; --y)
                                {
                                    if (!this.CheckSimilar(grid.GridItems[y, this.GridPositionIntVector2.y], firstTakenItem))
                                        return;
                                    if (grid.GridItems[y, this.GridPositionIntVector2.y].Drag)
                                    {
                                        if (grid.GridItems[y, this.GridPositionIntVector2.y] != lastOrNull)
                                            return;
                                    }
                                }

                                // For last (4,1) and this (2,1), after validation it takes (3,1)
                                // and then (2,1).
                                for (int y = lastOrNull.GridPositionIntVector2.x - 1; y >= this.GridPositionIntVector2.x; --y)
                                {
                                    this.TakeItemIfSimilar(grid.GridItems[y, this.GridPositionIntVector2.y], firstTakenItem);
                                }
                            }


                        if (lastOrNull.GridPositionIntVector2.y == this.GridPositionIntVector2.y)
                            if (lastOrNull.GridPositionIntVector2.x < this.GridPositionIntVector2.x)
                            {
                                for (int y = lastOrNull.GetComponent<GridItem>().GridPositionIntVector2.x; y <= this.GridPositionIntVector2.x; ++y)
                                {
                                    if (!this.CheckSimilar(grid.GridItems[y, this.GridPositionIntVector2.y], firstTakenItem))
                                        return;
                                    if (grid.GridItems[y, this.GridPositionIntVector2.y].Drag)
                                    {
                                        if (grid.GridItems[y, this.GridPositionIntVector2.y] != lastOrNull)
                                            return;
                                    }
                                }

                                // For last (1,3) and this (3,3), it takes (2,3) and then (3,3).
                                for (int y = lastOrNull.GridPositionIntVector2.x + 1; y <= this.GridPositionIntVector2.x; ++y)
                                {
                                    this.TakeItemIfSimilar(grid.GridItems[y, this.GridPositionIntVector2.y], firstTakenItem);
                                }
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Skips cells that are not available to match. Setting _drag makes a later hover on this
        /// cell go to the PlaceAllItemsTo path.
        /// </summary>
        public void TakeItem()
        {
            if (IsAvailableToMatch)
            {
                _gridInputEvents.TakeItem(this);
                _drag = true;
            }
        }

        /// <summary>
        /// The return value reports whether the two cells matched. TakeItem can still skip the take
        /// if the target is unavailable.
        /// </summary>
        public bool TakeItemIfSimilar(GridItem gridItemGameObject, GridItem gridItemGameObjectSimilar)
        {
            if (CheckSimilar(gridItemGameObject, gridItemGameObjectSimilar))
            {
                gridItemGameObject.TakeItem();
                return true;
            }

            return false;
        }

        private bool CheckNeighborhood(GridItem neighborhoodGridItem)
        {
            // An item at the same world position, including this cell itself, is never a
            // neighbour.
            if (gameObject.transform.position == neighborhoodGridItem.transform.position)
            {
                return false;
            }
            if (neighborhoodGridItem)
            {
                // Only orthogonal neighbours count. (2,3) and (3,3) pass, while the diagonal (2,3)
                // and (3,4) fails.
                if ((Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.x - GridPositionIntVector2.x) == 0 &&
                    Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.y - GridPositionIntVector2.y) <= 1) ||
                    (Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.x - GridPositionIntVector2.x) <= 1 &&
                    Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.y - GridPositionIntVector2.y) == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches when the numbers are equal and both cells are available. This is the
        /// one-argument form, so this cell is one side of the comparison.
        /// </summary>
        private bool CheckSimilar(GridItem neighborhoodGridItem)
        {
            if (neighborhoodGridItem.Number == Number && neighborhoodGridItem.IsAvailableToMatch && IsAvailableToMatch)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the two given cells with each other; this cell plays no part.
        /// </summary>
        private bool CheckSimilar(GridItem neighborhoodGridItem, GridItem neighborhoodGridItemSimilar)
        {
            if (neighborhoodGridItem.Number == neighborhoodGridItemSimilar.Number && neighborhoodGridItem.IsAvailableToMatch && neighborhoodGridItemSimilar.IsAvailableToMatch)
            {
                return true;
            }
            return false;
        }

        public void SetAvailableToX2PowerUp(bool isAvailable)
        {
            isAvailableToX2PowerUp = isAvailable;
            // Shows the not-available overlay exactly while the cell is excluded.
            _notAvailableGameObject.SetActive(!isAvailable);
        }

        /// <summary>
        /// Unity calls this on the collider where the press began, so only that cell's flag is
        /// cleared here.
        /// </summary>
        private void OnMouseUp()
        {
            _drag = false;
        }

        public void GenerateRandomRoundColor()
        {
        }

        private void UpdateCurrentTemplate()
        {
            // Looks up the style for the current value in the active skin.
            var item = ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(Number);
            numberText.color = item.TextColor;
            // With sprites, each renderer takes the sprite at the same index and is reset to white
            // so the sprite shows untinted. The sprite array needs at least as many entries as
            // graphics.
            if (item.GraphicSprites != null && item.GraphicSprites.Length > 0)
            {
                for (var i = 0; i < graphics.Length; ++i)
                {
                    graphics[i].sprite = item.GraphicSprites[i];
                    graphics[i].color = Color.white;
                }
            }
            else
            {
                // Without sprites, each renderer is tinted with the colour at its own index.
                for (var i = 0; i < graphics.Length; ++i)
                    graphics[i].color = item.GraphicColors[i].Color;
            }
        }

        public void RemoveItem(GameObject moveToGameObject)
        {
            // Clearing the number hides the cell and disables its collider through the Number
            // setter.
            Number = 0;
        }

        public void ConvertToNext()
        {
            grid.ConvertItem(this);
        }

        /// <summary>
        /// Sets the new value first, so the grid sees the converted number.
        /// </summary>
        public void ConvertToNext(int number)
        {
            Number = number;
            grid.ConvertItem(this);
        }

        /// <summary>
        /// Only sequences that exist and are still playing are killed; finished or paused ones are
        /// left alone.
        /// </summary>
        public void KillFadeTweens()
        {
            if (FadeFromSpawnSequence != null && FadeFromSpawnSequence.IsPlaying())
            {
                FadeFromSpawnSequence.Kill();
            }

            if (FadeToSequence != null && FadeToSequence.IsPlaying())
            {
                FadeToSequence.Kill();
            }
        }
    }
}
