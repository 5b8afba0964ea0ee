/*
 * Runs a sliding-block puzzle on a 6-row by 4-column grid, whose cells PuzzleBox tracks by 1-based
 * row-major position as free, occupied or blocked. Awake places ten pieces of four footprints
 * (1x1, 1x2, 2x1, 2x2), each anchored at its top-left cell. Select runs CheckSurroundings, which
 * sets the _canMove flags and places arrows, and OnSwipe calls Move only where a flag allows. Move
 * updates the grid at once, but the sprite shifts only when the move animation stops; MoveOut then
 * rejects the piece, solves the puzzle or resumes play. Reset returns every piece to its starting
 * cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class Puzzle1 : MonoBehaviour
{
    /// <summary>
    /// Root of the puzzle: pieces are parented to it, CreateItem offsets from its position, and
    /// Solve and SkipPuzzle destroy it.
    /// </summary>
    public GameObject main;
    public GameObject chicky;
    public Object PrefabT1;
    public Object PrefabT1_V2;
    public Object PrefabT1_V3;
    public Object PrefabT1_V4;
    public Object PrefabT2;
    public Object PrefabT3;
    public Object PrefabT3_V2;
    public Object PrefabT3_V3;
    public Object PrefabT4;
    public Object PrefabT1_Glow;
    public GameObject UpArrow;
    public GameObject RightArrow;
    public GameObject DownArrow;
    public GameObject LeftArrow;
    public GameObject DownArrowGlow;

    /// <summary>
    /// Written by CheckSurroundings for the selected piece and read by OnSwipe; they keep their
    /// values until the next check.
    /// </summary>
    public bool _canMoveUp;
    public bool _canMoveRight;
    public bool _canMoveDown;
    public bool _canMoveLeft;

    /// <summary>
    /// One cell per grid slot in row-major order, with index = position - 1, holding UNOCCUPIED,
    /// OCCUPIED or NO_ENTRY; a piece marks every cell its footprint covers.
    /// </summary>
    private int[] PuzzleBox;
    /// <summary>
    /// Every piece built in Awake; discarded pieces stay here inactive, which lets Reset bring them
    /// back.
    /// </summary>
    private List<GameObject> items;
    /// <summary>
    /// Piece that the arrows, swipes and move callbacks act on; null until Select and again after a
    /// discard.
    /// </summary>
    private GameObject selected;
    private Scene3 scene;
    private tk2dSpriteAnimator chickyAnim;
    /// <summary>
    /// True from PlayAnimation until ResumePuzzle; OnSwipe ignores input while it is set.
    /// </summary>
    private bool _animationIsPlaying;
    /// <summary>
    /// Cleared when the glowing tutorial piece first moves or is discarded; while set, Select
    /// toggles the tutorial glows.
    /// </summary>
    private bool _tutorialIsOngoing = true;
    /// <summary>
    /// Solve awards ACH_04 only when these two are equal, that is when no type-one piece was
    /// discarded since the counts were last set.
    /// </summary>
    private int totalTypeOneEggs;
    private int typeOneEggsLeft;

    private const int TYPE_ONE = 1;
    private const int TYPE_TWO = 2;
    private const int TYPE_THREE = 3;
    private const int TYPE_FOUR = 4;
    private const int VARIATION_ONE = 1;
    private const int VARIATION_TWO = 2;
    private const int VARIATION_THREE = 3;
    private const int VARIATION_FOUR = 4;
    private const int MAX_ROWS = 6;
    private const int MAX_COLS = 4;
    /// <summary>
    /// MAX_ROWS * MAX_COLS.
    /// </summary>
    private const int TOTAL_SLOTS = 24;
    private const int UNOCCUPIED = 0;
    private const int OCCUPIED = 1;
    /// <summary>
    /// A cell that pieces may not enter from above; Reset gives it to positions 21 and 24, the
    /// bottom row's corners.
    /// </summary>
    private const int NO_ENTRY = 2;
    private const int UP = 1;
    private const int RIGHT = 2;
    private const int DOWN = 3;
    private const int LEFT = 4;
    /// <summary>
    /// World units per grid step, vertical and horizontal; CreateItem spaces pieces by them, and
    /// PlayIdleOnStop shifts a moved piece by one step.
    /// </summary>
    private const int ROW_DISTANCE = 75;
    private const int COL_DISTANCE = 94;

    void Awake()
    {
        scene = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>() as Scene3;
        chickyAnim = chicky.GetComponent<tk2dSpriteAnimator>();

        PuzzleBox = new int[TOTAL_SLOTS];
        items = new List<GameObject>();

        // Set before any CreateItem call, since piece positions are computed from main's position.
        main.transform.position = new Vector3(0, 3000, -10);

        // Runs while items is still empty, so it only clears the grid, marks the NO_ENTRY corners
        // and resets the chick, arrows and flags.
        Reset();
        // Layout as position, type, variation: the type-four piece at 9 covers 9, 10, 13 and 14,
        // and the type-one piece at 19 becomes the tutorial piece.
        CreateItem(1, TYPE_THREE, VARIATION_ONE, true);
        CreateItem(2, TYPE_ONE, VARIATION_FOUR, true);
        CreateItem(4, TYPE_THREE, VARIATION_THREE, true);
        CreateItem(7, TYPE_ONE, VARIATION_THREE, true);
        CreateItem(9, TYPE_FOUR, VARIATION_ONE, false);
        CreateItem(11, TYPE_THREE, VARIATION_TWO, true);
        CreateItem(12, TYPE_THREE, VARIATION_ONE, true);
        CreateItem(17, TYPE_TWO, VARIATION_ONE, false);
        CreateItem(19, TYPE_ONE, VARIATION_ONE, true);
        CreateItem(20, TYPE_ONE, VARIATION_TWO, true);
        RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
    }

    public void Begin()
    {
        PuzzleSkipMaskRemover skipMask = main.GetComponentInChildren<PuzzleSkipMaskRemover>();
        if (skipMask != null)
        {
            skipMask.ResetMask();
            skipMask.LiftMask();
        }

        // The guide is messaged a second later, and only if main still exists, since Solve or
        // SkipPuzzle destroy it.
        LeanTween.delayedCall(1, () =>
            {
                if (main != null)
                {
                    main.GetComponentInChildren<PuzzleGuideBehavior>().SendMessageToGuide();
                }
            });
        // Adds the type-one pieces to totalTypeOneEggs; typeOneEggsLeft then starts equal to it.
        foreach (GameObject object1 in items)
        {
            if (object1.GetComponent<P1ItemBehavior>().GetItemType() == 1)
            {
                totalTypeOneEggs++;
            }
        }
        typeOneEggsLeft = totalTypeOneEggs;
    }

    public void Reset()
    {
        for (int i = 0; i < TOTAL_SLOTS; ++i)
        {
            PuzzleBox[i] = UNOCCUPIED;
        }

        // For each piece, this loop reactivates it, since a discarded piece was deactivated, and
        // restarts its idle at once. It drops any pending stop handlers so an interrupted move or
        // fade doesn't fire later. Then it restores the piece's cells at OriginalPosition.
        foreach (GameObject item in items)
        {
            item.SetActive(true);
            PlayAnimationAtRandomGAF idle = item.GetComponent<PlayAnimationAtRandomGAF>();
            if (idle != null)
            {
                idle.enabled = true;
                idle.RestartRandomAnimations(true);
            }
            GAFMovieClip animator = item.GetComponent<GAFMovieClip>();
            animator.on_stop_play -= PlayIdleOnStop;
            animator.on_stop_play -= DiscardPuzzleItem;

            P1ItemBehavior itemBehavior = item.GetComponent<P1ItemBehavior>();
            itemBehavior.Reset();
            Occupy(item, itemBehavior.OriginalPosition);
        }
        // Marked after the pieces are placed; positions 21 and 24 are indices 20 and 23.
        PuzzleBox[20] = NO_ENTRY; PuzzleBox[23] = NO_ENTRY;
        typeOneEggsLeft = totalTypeOneEggs;

        chickyAnim.Play("Idle");
        // Drops any pending reject callback, so a discard started before the reset doesn't run
        // afterwards.
        chickyAnim.AnimationCompleted = null;
        // Re-enables every collider and clears _animationIsPlaying in case a move was underway.
        ResumePuzzle();

        HideAllArrows();
        selected = null;
    }

    public void ClosePuzzle()
    {
        // Shifts main 2000 units along x without deactivating it, reports an unsuccessful outcome,
        // and resets the board for the next attempt.
        main.transform.position = new Vector3(main.transform.position.x + 2000, main.transform.position.y, main.transform.position.z);
        main.GetComponentInChildren<PuzzleGuideBehavior>().DeactivateGuide();
        scene.SetUnblockPuzzleOutcome(false);
        HideAllArrows();
        Reset();
        selected = null;
    }

    public void Solve()
    {
        CustomLogger.Log("SUCCESS");
        scene.SetUnblockPuzzleOutcome(true);
        // The pieces are children of main, so they go with it.
        Destroy(main);
        // Equal counts mean no type-one piece went to the rejected pile.
        if (typeOneEggsLeft == totalTypeOneEggs)
        {
            FindObjectOfType<Settings>().RewardAchievement("ACH_04");
        }
    }

    public void EnablePuzzle()
    {
        main.SetActive(true);
    }

    public void SkipPuzzle()
    {
        // Reports success like Solve, but without the ACH_04 check.
        scene.SetUnblockPuzzleOutcome(true);
        Destroy(main);
    }

    private void CreateItem(int position, int type, int variation, bool withinSpace)
    {
        // Refuses a piece whose footprint overlaps a taken or blocked cell, logging the 0-based
        // index instead.
        if (CheckPositionByType(position, type))
        {
            GameObject item = null;
            P1ItemBehavior itemBehavior = null;
            Vector3 vPosition = Vector3.zero;
            // x = main.x + column * 94 - 383 and y = main.y + 380 - row * 75 + type offset.
            // Position 19, type one: row 5 and column 3 give main.x - 101 and main.y + 45. Pieces
            // outside the space use -341 and 367 instead.
            if (withinSpace)
            {
                vPosition = new Vector3(main.transform.position.x + (GetColumn(position) * COL_DISTANCE - 383), main.transform.position.y + (380 - (GetRow(position) * ROW_DISTANCE) + GetYOffsetByType(type)), -10);
            }
            else
            {
                vPosition = new Vector3(main.transform.position.x + (GetColumn(position) * COL_DISTANCE - 341), main.transform.position.y + (367 - (GetRow(position) * ROW_DISTANCE) + GetYOffsetByType(type)), -10);
            }
            item = Instantiate(GetPrefab(type, variation), vPosition, Quaternion.identity) as GameObject;
            // The behaviour records the starting position, which Reset returns to, plus the type
            // and variation the other methods read.
            itemBehavior = item.AddComponent<P1ItemBehavior>();
            itemBehavior.OriginalPosition = position; itemBehavior.SetItemType(type); itemBehavior.SetVariation(variation);
            item.transform.parent = main.transform;
            items.Add(item);
            Occupy(item, position);
            // Position 19 holds the type-one tutorial piece; its glow prefab becomes a child of
            // the piece.
            if (position == 19)
            {
                item.AddComponent<P1TutorialItem>().SetGlowObject(PrefabT1_Glow);
            }
        }
        else
        {
            CustomLogger.Log("[Puzzle1.cs] Error: Unable to create item at Array[" + (position - 1) + "].");
        }
    }

    /// <summary>
    /// Extra height per type, added in CreateItem: 40 for type one, 56 for type two, and none
    /// otherwise.
    /// </summary>
    private float GetYOffsetByType(int type)
    {
        if (type == TYPE_ONE) return 40;
        if (type == TYPE_TWO) return 56;
        if (type == TYPE_THREE) return 0;
        if (type == TYPE_FOUR) return 0;
        return 0;
    }

    /// <summary>
    /// Types two and four ignore the variation; a type or variation with no prefab logs an error
    /// and returns null.
    /// </summary>
    private Object GetPrefab(int type, int variation)
    {
        switch (type)
        {
            case TYPE_ONE:
                {
                    switch (variation)
                    {
                        case VARIATION_ONE: return PrefabT1;
                        case VARIATION_TWO: return PrefabT1_V2;
                        case VARIATION_THREE: return PrefabT1_V3;
                        case VARIATION_FOUR: return PrefabT1_V4;
                        default: break;
                    }
                    break;
                }
            case TYPE_TWO:
                {
                    return PrefabT2;
                }
            case TYPE_THREE:
                {
                    switch (variation)
                    {
                        case VARIATION_ONE: return PrefabT3;
                        case VARIATION_TWO: return PrefabT3_V2;
                        case VARIATION_THREE: return PrefabT3_V3;
                        default: break;
                    }
                    break;
                }
            case TYPE_FOUR:
                {
                    return PrefabT4;
                }
            default: break;
        }
        CustomLogger.Log("[Puzzle1.cs] Error: Prefab Type " + type + " of Variation " + variation + " is not recognized.");
        return null;
    }

    /// <summary>
    /// Returns the 1-based row as the first multiple of MAX_COLS not below the position. For 9, the
    /// multiples 4 and 8 fail and 12 passes, so the row is 3. Positions above 24 log a warning and
    /// give 0, and any position up to 4 gives row 1.
    /// </summary>
    private int GetRow(int position)
    {
        int limit = 0;
        for (int i = 1; i <= MAX_ROWS; ++i)
        {
            limit = MAX_COLS * i;
            if (position <= limit)
            {
                return i;
            }
        }
        CustomLogger.Log("[Puzzle1.cs] Warning: Returning invalid row from GetRow().");
        return 0;
    }

    /// <summary>
    /// Positions 1 to 4 map to themselves; others use position % 4 with 0 read as 4, so 8 gives 4
    /// and 9 gives 1.
    /// </summary>
    private int GetColumn(int position)
    {
        if (position <= MAX_COLS)
        {
            return position;
        }
        int value = position % MAX_COLS;
        if (value == 0)
        {
            return MAX_COLS;
        }
        else
        {
            return value;
        }
    }

    public void Select(GameObject target)
    {
        // Restarts the previous piece's random idle schedule before the selection changes.
        if (selected != null && selected.GetComponent<PlayAnimationAtRandomGAF>() != null)
        {
            selected.GetComponent<PlayAnimationAtRandomGAF>().RestartRandomAnimations();
        }

        selected = target;
        // During the tutorial, picking another piece makes the tutorial piece glow; picking the
        // tutorial piece hides that glow and lights the down arrow instead.
        if (_tutorialIsOngoing)
        {
            if (selected.GetComponent<P1TutorialItem>() == null)
            {
                FindObjectOfType<P1TutorialItem>().SetGlowVisible(true);
                DownArrowGlow.SetActive(false);
            }
            else
            {
                selected.GetComponent<P1TutorialItem>().SetGlowVisible(false);
                DownArrowGlow.SetActive(true);
            }
        }

        if (!chickyAnim.IsPlaying("Idle") && !chickyAnim.IsPlaying("Idle2") && !chickyAnim.IsPlaying("Reject")) // Prevent spam behavior
        {
            // Integer Random.Range excludes the upper bound, so this picks 1 or 2, each half the
            // time.
            if (Random.Range(1, 3) == 1)
            {
                chickyAnim.Play("Idle");
            }
            else
            {
                chickyAnim.Play("Idle2");
            }
        }

        // Computes the allowed moves and places the arrows for the newly selected piece.
        CheckSurroundings();
    }

    public void Deselect()
    {
        selected = null;
    }

    public void Move(int direction)
    {
        if (selected == null)
        {
            return;
        }

        // A row is MAX_COLS cells, so up and down change the position by 4, and left and right by
        // 1.
        int MOVE_UP = -MAX_COLS;
        int MOVE_DOWN = MAX_COLS;
        int MOVE_LEFT = -1;
        int MOVE_RIGHT = 1;

        // Nothing here checks bounds or occupancy, so callers must pass only a direction
        // CheckSurroundings allowed, as OnSwipe does. The old footprint is cleared before the new
        // one is written because the two can share cells. A type-three piece at 11 moving down
        // goes from cells 11 and 15 to 15 and 19.
        switch (direction)
        {
            case UP: Unoccupy(selected); Occupy(selected, selected.GetComponent<P1ItemBehavior>().GetPosition() + MOVE_UP); break;
            case RIGHT: Unoccupy(selected); Occupy(selected, selected.GetComponent<P1ItemBehavior>().GetPosition() + MOVE_RIGHT); break;
            case DOWN: Unoccupy(selected); Occupy(selected, selected.GetComponent<P1ItemBehavior>().GetPosition() + MOVE_DOWN); break;
            case LEFT: Unoccupy(selected); Occupy(selected, selected.GetComponent<P1ItemBehavior>().GetPosition() + MOVE_LEFT); break;
            default: break;
        }
        // The grid already holds the new cells, but the sprite stays put until the animation stops
        // and PlayIdleOnStop shifts it.
        PlayAnimation(direction);
        HideAllArrows();

        // Any move of the tutorial piece ends the tutorial and hides both glows.
        if (_tutorialIsOngoing && selected.GetComponent<P1ItemBehavior>().GetItemType() == 1 && selected.GetComponent<P1TutorialItem>() != null)
        {
            _tutorialIsOngoing = false;
            selected.GetComponent<P1TutorialItem>().SetGlowVisible(false);
            DownArrowGlow.SetActive(false);
        }
    }

    public void CheckSurroundings()
    {
        // Needs a selected piece. index is the 0-based top-left cell, and the footprint is
        // limitToConsiderUp rows tall by limitToConsiderRight columns wide: 1x1, 1x2, 2x1 and 2x2
        // for types one to four.
        int index = selected.GetComponent<P1ItemBehavior>().GetPosition() - 1;
        int type = selected.GetComponent<P1ItemBehavior>().GetItemType();
        int limitToConsiderUp = 0, limitToConsiderRight = 0;

        bool _up = true, _right = true, _down = true, _left = true;

        switch (type)
        {
            case TYPE_ONE: limitToConsiderUp = 1; limitToConsiderRight = 1; break;
            case TYPE_TWO: limitToConsiderUp = 1; limitToConsiderRight = 2; break;
            case TYPE_THREE: limitToConsiderUp = 2; limitToConsiderRight = 1; break;
            case TYPE_FOUR: limitToConsiderUp = 2; limitToConsiderRight = 2; break;
            default: break;
        }

        // For each footprint row, this tests the cell left of the left column and the cell right
        // of the right column. A left column at index % 4 == 0 can't go left. Left and right count
        // only OCCUPIED as blocking. Type four at position 9 (index 8) is blocked left by the edge
        // and tests indices 10 and 14 on the right.
        for (int i = 0; i < limitToConsiderUp; ++i)
        {
            int checkPointLeft = index + (i * MAX_COLS) - 1; int checkPointRight = index + (limitToConsiderRight - 1) + (i * MAX_COLS) + 1;
            if (index % MAX_COLS != 0 && checkPointLeft >= 0)
            {
                if (PuzzleBox[checkPointLeft] == OCCUPIED) // Check left
                {
                    _left = false;
                }
            }
            else // Don't check left
            {
                _left = false;
            }
            // The footprint's right column is tested, so a wide piece at the right edge can't go
            // right.
            if ((index + limitToConsiderRight - 1) % MAX_COLS != (MAX_COLS - 1) && checkPointRight < TOTAL_SLOTS)
            {
                if (PuzzleBox[checkPointRight] == OCCUPIED) // Check right
                {
                    _right = false;
                }
            }
            else // Don't check right
            {
                _right = false;
            }
        }
        // For each footprint column, this tests the cell above the top row and the cell below the
        // bottom row. Leaving the grid blocks either way, and only downward moves also count
        // NO_ENTRY as blocking. Type four at index 8 tests indices 4 and 5 above and 16 and 17
        // below.
        for (int i = 0; i < limitToConsiderRight; ++i)
        {
            int checkPointUp = index - MAX_COLS + i, checkPointDown = index + ((limitToConsiderUp - 1) * MAX_COLS) + MAX_COLS + i;
            if (checkPointUp >= 0)
            {
                if (PuzzleBox[checkPointUp] == OCCUPIED)
                {
                    _up = false;
                }
            }
            else
            {
                _up = false;
            }
            if (checkPointDown < TOTAL_SLOTS)
            {
                if (PuzzleBox[checkPointDown] == OCCUPIED || PuzzleBox[checkPointDown] == NO_ENTRY)
                {
                    _down = false;
                }
            }
            else
            {
                _down = false;
            }
        }

        _canMoveUp = _up; _canMoveRight = _right; _canMoveDown = _down; _canMoveLeft = _left;

        // Type two is denied sideways moves regardless of its neighbours.
        if (selected.GetComponent<P1ItemBehavior>().GetItemType() == TYPE_TWO)
        {
            _canMoveRight = false; _canMoveLeft = false;
        }
        else if (selected.GetComponent<P1ItemBehavior>().GetItemType() == TYPE_THREE)
        {
            CustomLogger.Log(GetRow(selected.GetComponent<P1ItemBehavior>().GetPosition()));
            // The row is compared with MAX_COLS, whose value is 4, so a type-three piece whose top
            // cell is in row 4 can't move down.
            if (GetRow(selected.GetComponent<P1ItemBehavior>().GetPosition()) == MAX_COLS)
            {
                _canMoveDown = false;
            }
        }

        DisplaySelection(_canMoveUp, _canMoveRight, _canMoveDown, _canMoveLeft);
    }

    private bool CheckPositionByType(int position, int type) // Used upon making an Item
    {
        int MOVE_DOWN = MAX_COLS;
        int MOVE_RIGHT = 1;
        int index = position - 1;
        bool available = false;

        // The anchor must be UNOCCUPIED, so a NO_ENTRY anchor is refused too. The remaining
        // footprint cells to the right and below are checked the same way. The whole footprint
        // must lie within indices 0 to 23, or the array read throws IndexOutOfRangeException.
        if (PuzzleBox[index] == UNOCCUPIED)
        {
            switch (type)
            {
                case TYPE_ONE: available = true; break;
                case TYPE_TWO: if (PuzzleBox[index + MOVE_RIGHT] == UNOCCUPIED) { available = true; } break;
                case TYPE_THREE: if (PuzzleBox[index + MOVE_DOWN] == UNOCCUPIED) { available = true; } break;
                case TYPE_FOUR: if ((PuzzleBox[index + MOVE_RIGHT] == UNOCCUPIED) && (PuzzleBox[index + MOVE_DOWN] == UNOCCUPIED) && (PuzzleBox[index + MOVE_DOWN + MOVE_RIGHT] == UNOCCUPIED)) { available = true; } break;
                default: break;
            }
        }

        return available;
    }

    /// <summary>
    /// True only for an UNOCCUPIED cell at the 1-based position; NO_ENTRY counts as taken.
    /// </summary>
    private bool CheckPoint(int position)
    {
        if (PuzzleBox[position - 1] == UNOCCUPIED)
        {
            return true;
        }
        return false;
    }

    private void Occupy(GameObject target, int position) // Used upon being placed on the grid after successfully making an Item
    {
        // Marks every footprint cell OCCUPIED without reading it first, then stores the position
        // on the piece, where Unoccupy and CheckSurroundings read it.
        P1ItemBehavior itemBehavior = target.GetComponent<P1ItemBehavior>();
        int MOVE_DOWN = MAX_COLS;
        int MOVE_RIGHT = 1;
        int index = position - 1;
        switch (itemBehavior.GetItemType())
        {
            case TYPE_ONE: PuzzleBox[index] = OCCUPIED; break;
            case TYPE_TWO: PuzzleBox[index] = OCCUPIED; PuzzleBox[index + MOVE_RIGHT] = OCCUPIED; break;
            case TYPE_THREE: PuzzleBox[index] = OCCUPIED; PuzzleBox[index + MOVE_DOWN] = OCCUPIED; break;
            case TYPE_FOUR: PuzzleBox[index] = OCCUPIED; PuzzleBox[index + MOVE_RIGHT] = OCCUPIED; PuzzleBox[index + MOVE_DOWN] = OCCUPIED; PuzzleBox[index + MOVE_DOWN + MOVE_RIGHT] = OCCUPIED; break;
            default: break;
        }
        itemBehavior.SetPosition(position);
    }

    private void Unoccupy(GameObject target) // Used upon moving an item
    {
        int MOVE_DOWN = MAX_COLS;
        int MOVE_RIGHT = 1;
        // Clears the footprint at the piece's stored position, so it must run before that position
        // changes.
        int index = target.GetComponent<P1ItemBehavior>().GetPosition() - 1;
        switch (target.GetComponent<P1ItemBehavior>().GetItemType())
        {
            case TYPE_ONE: PuzzleBox[index] = UNOCCUPIED; break;
            case TYPE_TWO: PuzzleBox[index] = UNOCCUPIED; PuzzleBox[index + MOVE_RIGHT] = UNOCCUPIED; break;
            case TYPE_THREE: PuzzleBox[index] = UNOCCUPIED; PuzzleBox[index + MOVE_DOWN] = UNOCCUPIED; break;
            case TYPE_FOUR: PuzzleBox[index] = UNOCCUPIED; PuzzleBox[index + MOVE_RIGHT] = UNOCCUPIED; PuzzleBox[index + MOVE_DOWN] = UNOCCUPIED; PuzzleBox[index + MOVE_DOWN + MOVE_RIGHT] = UNOCCUPIED; break;
            default: break;
        }
    }

    private void DisplaySelection(bool up, bool right, bool down, bool left)
    {
        // Hiding first means that any direction no longer allowed doesn't stay shown from the
        // previous selection.
        HideAllArrows();
        AssignArrowToSelection();
        if (up) ShowArrow(UP);
        if (right) ShowArrow(RIGHT);
        if (down) ShowArrow(DOWN);
        if (left) ShowArrow(LEFT);
    }

    private void ShowArrow(int direction)
    {
        switch (direction)
        {
            case UP: UpArrow.SetActive(true); break;
            case RIGHT: RightArrow.SetActive(true); break;
            case DOWN: DownArrow.SetActive(true); break;
            case LEFT: LeftArrow.SetActive(true); break;
            default: break;
        }
    }

    /// <summary>
    /// Places the arrows at fixed offsets from the piece's transform, by type. Type two places only
    /// the up and down arrows, matching its denied sideways moves, and an unknown type leaves every
    /// arrow where it was.
    /// </summary>
    private void AssignArrowToSelection()
    {
        Vector3 activeTransform = selected.transform.position;
        switch (selected.GetComponent<P1ItemBehavior>().GetItemType())
        {
            case TYPE_ONE:
                {
                    UpArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 75, UpArrow.transform.position.z);
                    RightArrow.transform.position = new Vector3(activeTransform.x + 241, activeTransform.y - 155, RightArrow.transform.position.z);
                    DownArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 245, DownArrow.transform.position.z);
                    LeftArrow.transform.position = new Vector3(activeTransform.x + 51, activeTransform.y - 155, LeftArrow.transform.position.z);
                    break;
                }
            case TYPE_TWO:
                {
                    UpArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 83, UpArrow.transform.position.z);
                    DownArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 236, DownArrow.transform.position.z);
                    break;
                }
            case TYPE_THREE:
                {
                    UpArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 45, UpArrow.transform.position.z);
                    RightArrow.transform.position = new Vector3(activeTransform.x + 239, activeTransform.y - 155, LeftArrow.transform.position.z);
                    DownArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 275, RightArrow.transform.position.z);
                    LeftArrow.transform.position = new Vector3(activeTransform.x + 66, activeTransform.y - 155, DownArrow.transform.position.z);
                    break;
                }
            case TYPE_FOUR:
                {
                    UpArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 33, UpArrow.transform.position.z);
                    RightArrow.transform.position = new Vector3(activeTransform.x + 247, activeTransform.y - 142, RightArrow.transform.position.z);
                    DownArrow.transform.position = new Vector3(activeTransform.x + 151, activeTransform.y - 252, DownArrow.transform.position.z);
                    LeftArrow.transform.position = new Vector3(activeTransform.x + 59, activeTransform.y - 142, LeftArrow.transform.position.z);
                    break;
                }
        }
    }

    private void HideAllArrows()
    {
        UpArrow.SetActive(false);
        RightArrow.SetActive(false);
        DownArrow.SetActive(false);
        LeftArrow.SetActive(false);
    }


    private void PrintArrayStatus()
    {
        // Logs each cell's raw state in index order.
        for (int i = 0; i < TOTAL_SLOTS; ++i)
        {
            CustomLogger.Log(PuzzleBox[i]);
        }
    }

    private void OnSwipe(SwipeGesture gesture)
    {
        // Swipes are ignored until the current move or reject finishes.
        if (_animationIsPlaying)
        {
            return;
        }

        CustomLogger.Log("GESTURE: " + gesture.Direction);
        // Only straight up or down swipes move vertically, while diagonal swipes count as left or
        // right; each moves only if the flag from the last CheckSurroundings allows.
        if (gesture.Direction == FingerGestures.SwipeDirection.Up)
        {
            if (_canMoveUp)
            {
                Move(UP);
            }
        }
        else if (gesture.Direction == FingerGestures.SwipeDirection.Right || gesture.Direction == FingerGestures.SwipeDirection.DownRight || gesture.Direction == FingerGestures.SwipeDirection.UpRight)
        {
            if (_canMoveRight)
            {
                Move(RIGHT);
            }
        }
        else if (gesture.Direction == FingerGestures.SwipeDirection.Down)
        {
            if (_canMoveDown)
            {
                Move(DOWN);
            }
        }
        else if (gesture.Direction == FingerGestures.SwipeDirection.Left || gesture.Direction == FingerGestures.SwipeDirection.UpLeft || gesture.Direction == FingerGestures.SwipeDirection.DownLeft)
        {
            if (_canMoveLeft)
            {
                Move(LEFT);
            }
        }
    }

    private void PlayAnimation(int direction)
    {
        // Blocks swipes until ResumePuzzle. The sequence name is the type-variation string plus a
        // direction suffix.
        _animationIsPlaying = true;
        string extension = string.Empty, animationToPlay;
        P1ItemBehavior itemBehavior = selected.GetComponent<P1ItemBehavior>();
        switch (direction)
        {
            case UP: extension = "_Up"; break;
            case RIGHT: extension = "_Right"; break;
            case DOWN: extension = "_Down"; break;
            case LEFT: extension = "_Left"; break;
            default: break;
        }
        // Type three keeps a facing: up and down moves append it, and left or right moves set it
        // to the new direction. Type three, variation two moving up while facing left plays
        // "T3V2_Up_FLeft".
        if (itemBehavior.GetItemType() == TYPE_THREE)
        {
            if (direction == UP || direction == DOWN)
            {
                switch (itemBehavior.facingDirection)
                {
                    case LEFT: extension += "_FLeft"; break;
                    case RIGHT: extension += "_FRight"; break;
                    default: break;
                }
            }
            else
            {
                selected.GetComponent<P1ItemBehavior>().facingDirection = direction;
            }
        }
        GAFMovieClip animator = selected.GetComponent<GAFMovieClip>();
        animationToPlay = GetTypeVariationString() + extension;
        // The clip plays once; PlayIdleOnStop, subscribed below, finishes the move when
        // on_stop_play fires.
        animator.setAnimationWrapMode(GAFWrapMode.Once);
        animator.setSequence(animationToPlay, true);
        animator.play();
        {
            switch (itemBehavior.GetItemType())
            {
                case TYPE_ONE:
                    {
                        AudioController.Play("P2_EggRoll");
                        break;
                    }
                case TYPE_TWO:
                    {
                        AudioController.Play("P2_BeerRoll");
                        break;
                    }
                case TYPE_THREE:
                    {
                        // Integer Random.Range(0, 11) gives 0 to 10, so 6 to 10 (5 of 11) pick the
                        // first walk sound and 0 to 5 (6 of 11) the second.
                        if (Random.Range(0, 11) > 5)
                        {
                            AudioController.Play("P2_ChicksWalk");
                        }
                        else
                        {
                            AudioController.Play("P2_ChicksWalk2");
                        }
                        break;
                    }
                case TYPE_FOUR:
                    {
                        AudioController.Play("P2_EggRoll");
                        break;
                    }
                default:
                    break;
            }
        }
        // Added on each move and removed in PlayIdleOnStop or Reset.
        animator.on_stop_play += PlayIdleOnStop;
        // Stored so PlayIdleOnStop knows which way to shift the sprite.
        selected.GetComponent<P1ItemBehavior>().lastMovementDirection = direction;
        foreach (GameObject item in items) // Disable collision boxes while the Item is moving
        {
            item.GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    private void PlayIdleOnStop(GAFMovieClip _Clip)
    {
        // Uses selected, not _Clip's object, as the piece to shift. The sprite moves one cell, 75
        // units vertically or 94 sideways, matching the grid change Move already made.
        switch (selected.GetComponent<P1ItemBehavior>().lastMovementDirection)
        {
            case UP: selected.transform.position = new Vector3(selected.transform.position.x, selected.transform.position.y + ROW_DISTANCE, selected.transform.position.z); break;
            case RIGHT: selected.transform.position = new Vector3(selected.transform.position.x + COL_DISTANCE, selected.transform.position.y, selected.transform.position.z); break;
            case DOWN: selected.transform.position = new Vector3(selected.transform.position.x, selected.transform.position.y - ROW_DISTANCE, selected.transform.position.z); break;
            case LEFT: selected.transform.position = new Vector3(selected.transform.position.x - COL_DISTANCE, selected.transform.position.y, selected.transform.position.z); break;
        }
        P1ItemBehavior itemBehavior = selected.GetComponent<P1ItemBehavior>();
        // Type two rests on frame 0 without restarting its random idle; type three picks the idle
        // for its facing; other types return to the plain _Idle sequence.
        if (itemBehavior.GetItemType() == TYPE_TWO)
        {
            _Clip.gotoAndStop(0);
        }
        else if (itemBehavior.GetItemType() == TYPE_THREE)
        {
            if (itemBehavior.facingDirection == LEFT)
            {
                _Clip.setSequence(GetTypeVariationString() + "_Idle_FLeft", true);
            }
            else if (itemBehavior.facingDirection == RIGHT)
            {
                _Clip.setSequence(GetTypeVariationString() + "_Idle_FRight", true);
            }
            _Clip.gameObject.GetComponent<PlayAnimationAtRandomGAF>().RestartRandomAnimations();
        }
        else
        {
            _Clip.setSequence(GetTypeVariationString() + "_Idle", true);
            _Clip.gameObject.GetComponent<PlayAnimationAtRandomGAF>().RestartRandomAnimations();
        }
        // Removed before MoveOut, so a later stop, such as the fade, doesn't run this again.
        _Clip.on_stop_play -= PlayIdleOnStop;
        MoveOut();
    }

    private void MoveOut()
    {
        // Type four covers two rows, so a top row of 5 puts it in the bottom two rows and solves
        // the puzzle. Solve destroys main, hence the return without ResumePuzzle.
        if (selected.GetComponent<P1ItemBehavior>().GetItemType() == TYPE_FOUR)
        {
            if (GetRow(selected.GetComponent<P1ItemBehavior>().GetPosition()) == MAX_ROWS - 1) // The puzzle is Solved when this item is moved into the bottom row
            {
                Solve();
                return;
            }
        }
        else
        {
            // Any other piece reaching row 6 is rejected, and its cells are freed at once.
            // Type-one losses are counted for the achievement. The fade and discard wait until the
            // chick's Reject animation completes.
            if (GetRow(selected.GetComponent<P1ItemBehavior>().GetPosition()) == MAX_ROWS) // Move the Item to the "Rejected" Pile
            {
                Unoccupy(selected);
                if (selected.GetComponent<P1ItemBehavior>().GetItemType() == TYPE_ONE)
                {
                    typeOneEggsLeft--;
                    if (selected.GetComponent<P1TutorialItem>() != null)
                    {
                        DownArrowGlow.SetActive(false);
                        _tutorialIsOngoing = false;
                    }
                }
                chickyAnim.Play("Reject");
                // Colliders stay off and swipes blocked until this callback runs ResumePuzzle. It
                // clears itself so later chick animations don't repeat it.
                chickyAnim.AnimationCompleted = (a, b) =>
                {
                    selected.GetComponent<PlayAnimationAtRandomGAF>().StopAllRandomAnimations();
                    selected.GetComponent<PlayAnimationAtRandomGAF>().enabled = false;
                    selected.GetComponent<GAFMovieClip>().setSequence(GetTypeVariationString() + "_Fade", true);
                    // DiscardPuzzleItem deactivates the piece once the fade stops.
                    selected.GetComponent<GAFMovieClip>().on_stop_play += DiscardPuzzleItem;
                    ResumePuzzle();
                    // The discarded piece is no longer chosen, so a swipe moves nothing until another is.
                    selected = null;

                    chickyAnim.AnimationCompleted = null;
                };
                return;
            }
        }
        // Otherwise recompute the arrows for the piece at its new cell and accept input again.
        CheckSurroundings();
        ResumePuzzle();
    }

    private void DiscardPuzzleItem(GAFMovieClip _Clip)
    {
        // Unsubscribes first, then deactivates; the piece stays in items so Reset can restore it.
        _Clip.on_stop_play -= DiscardPuzzleItem;
        _Clip.gameObject.SetActive(false);
    }

    private void ResumePuzzle()
    {
        // Together with the collider loop, this ends the lock that PlayAnimation set.
        _animationIsPlaying = false;
        foreach (GameObject item in items) // Enable back collision boxes as the Item was finished moving
        {
            item.GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    private string GetTypeVariationString()
    {
        // Builds "T<type>V<variation>" for the selected piece, the same form as the idle prefix in
        // PlayAnimationAtRandomGAF. Type 3, variation 2 gives "T3V2", and an unknown type or
        // variation leaves its part empty.
        int type = selected.GetComponent<P1ItemBehavior>().GetItemType();
        int variation = selected.GetComponent<P1ItemBehavior>().GetVariation();
        string partOne = string.Empty, partTwo = string.Empty;
        switch (type)
        {
            case TYPE_ONE: partOne = "T1"; break;
            case TYPE_TWO: partOne = "T2"; break;
            case TYPE_THREE: partOne = "T3"; break;
            case TYPE_FOUR: partOne = "T4"; break;
            default: break;
        }
        switch (variation)
        {
            case VARIATION_ONE: partTwo = "V1"; break;
            case VARIATION_TWO: partTwo = "V2"; break;
            case VARIATION_THREE: partTwo = "V3"; break;
            case VARIATION_FOUR: partTwo = "V4"; break;
            default: break;
        }
        return partOne + partTwo;
    }

    private void PrintArray()
    {
        // Logs only the occupied cells, as 1-based positions.
        for (int i = 0; i < TOTAL_SLOTS; ++i)
        {
            if (PuzzleBox[i] == OCCUPIED)
            {
                Debug.Log("Position " + (i + 1) + " is occupied.");
            }
        }
    }
}
