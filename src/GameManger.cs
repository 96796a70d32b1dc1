/*
 * Runs a tile-matching board as a Unity component whose phases are a GameStatus state machine that
 * Update polls once per frame. LoadingGround and LoadingItem copy the GameLevel into the live
 * LatticeMatrix, where each cell holds a stack of layers backed by UI_ItemUI objects. After that,
 * each phase (matching, popping, dropping, special triggers, the move check) runs as a coroutine.
 * An isDo flag stops Update from restarting it, and the phase ends by calling SetGameStatus or
 * SetAllItemPosition. SetAllItemPosition parks the machine in MoveAllItem until every tween has
 * settled, then jumps to the status it stored. Player input in Gaming either swaps two
 * neighbouring cells (PopCompose and Match_3 modes) or traces a chain of equal items (Line mode).
 * Score, step and item events are multicast delegates; Awake subscribes GamingData and this
 * class's own handlers to them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviour that other components reach through the static inter property; Awake points that
/// property at whichever instance woke last.
/// </summary>
public class GameManger : MonoBehaviour
{
    /// <summary>
    /// Signatures for the events raised during play; each has a public field below that any
    /// component can add a handler to.
    /// </summary>
    public delegate void OnItemLoad(Item loadItem);
    public delegate void OnItemDie(UI_ItemUI dieItem, int count);
    public delegate void OnItemPop(UI_ItemUI popItem, int count);
    public delegate void OnGameScoreChange(int changeScore);
    public delegate void OnGameStepChange(int changeStep);
    public delegate void OnShowGameScoreHUD(int score, Vector3 showPosition);
    public delegate void OnGameStatusChange(GameStatus changeGameStatus);
    public delegate void OnMouseDownLattice(Lattice downLattice);
    public delegate void OnMouseLattice(Lattice inLattice);
    public delegate void OnMouseUpLattice(Lattice upLattice);
    public delegate void OnMouseClickLattice(Lattice clickLattice);
    public delegate void OnReplacedItems(List<Lattice> replacedLattices, Item replacedItem);

    /// <summary>
    /// Awake subscribes handlers to onItemLoad, onItemDie, onItemPop, onGameScoreChange,
    /// onGameStepChange and onShowGameScoreHUD. The other fields have no handler unless some other
    /// component adds one.
    /// </summary>
    public OnGameStatusChange onGameStatusChange;
    public OnItemLoad onItemLoad;
    public OnItemPop onItemPop;
    public OnItemDie onItemDie;
    public OnGameScoreChange onGameScoreChange;
    public OnGameStepChange onGameStepChange;
    public OnShowGameScoreHUD onShowGameScoreHUD;
    public OnMouseDownLattice onMouseDownLattice;
    public OnMouseLattice onMouseLattice;
    public OnMouseUpLattice onMouseUpLattice;
    public OnMouseClickLattice onMouseClickLattice;
    public OnReplacedItems onReplacedItems;

    /// <summary>
    /// Static so they can be set before the scene loads. Awake reads _gameLevel, then overwrites
    /// _gameMode for the level types its switch lists.
    /// </summary>
    private static GameMode _gameMode;
    private static GameLevel _gameLevel;
    /// <summary>
    /// Set in Awake and never cleared here, so it keeps pointing at the last instance that woke.
    /// </summary>
    private static GameManger _inter = null;
    public static GameManger inter
    {
        get
        {
            return _inter;
        }
    }
    public static GameMode gameMode
    {
        get
        {
            return _gameMode;
        }
    }
    /// <summary>
    /// Returns null when no instance has woken yet, so callers outside the scene must check the
    /// result.
    /// </summary>
    public static GameLevel getGameLevel
    {
        get
        {
            if (inter == null)
            {
                return null;
            }
            return inter.gameLevel;
        }
    }

    /// <summary>
    /// Internal reaction to a status change, run by SetGameStatus after the external
    /// onGameStatusChange handlers. Most of the work is on entering Gaming. Queued replacement
    /// events are handled first, then a pending hidden-map reveal, then the once-per-step
    /// bookkeeping. That bookkeeping covers end spawns, ITN progress and death-step countdowns. It
    /// can itself call SetGameStatus, which runs this method again recursively before the outer
    /// call returns.
    /// </summary>
    public void onGameStatusChangeEvent(GameStatus changeGameStatus)
    {
        switch (changeGameStatus)
        {
            // Only records that the ITN phase ran. The flag is read the next time Gaming is
            // entered, within the same step.
            case GameStatus.ITNDfulItemCount:
            haveDoITNDefulItemCount = true;
            break;
            case GameStatus.Gaming:
                // A new Gaming phase always starts with no selection and no active drag.
                curSelectLattice = null;
                curTouchLattice = null;
                isTouching = false;
                // The list is filled by DoDeathSpecialEvent when an item with a ReplacedItems
                // death event dies. Replaceditem drains it and comes back through
                // ComputingCompose.
                if (replacedItemsSpecialEvents.Count > 0)
                {
                    SetGameStatus(GameStatus.Replaceditem);
                }
                else
                {
                    //是否有未显示的隐藏块
                    if (gameLevel.haveHideLattice && gamingData.GetItemDieCount(gameLevel.hideMapSetting.needItem) >= gameLevel.hideMapSetting.needCount && hideLattices.Count > 0)
                    {
                        // The reveal happens at most once: DoShowHideLattice empties hideLattices,
                        // so the Count > 0 test fails after that.
                        SetGameStatus(GameStatus.ShowHideLattice);
                    }
                    else
                    {
                        // Set by onGameStepChangeEvent for any non-zero step delta. The block
                        // below therefore runs once per consumed or awarded step, not once per
                        // visit to Gaming.
                        if (haveGameStepChange)
                        {
                            // Candidate cells are spawn cells of type DropEndSpawn that hold at
                            // most one layer.
                            List<Lattice> canLoadItemLattice = new List<Lattice>();
                            for (int x = 0; x < latticeMatrix.xCount; x++)
                            {
                                for (int y = 0; y < latticeMatrix.yCount; y++)
                                {
                                    Lattice thisGetLattice = latticeMatrix.GetLattice(x, y);
                                    // Lattice.IsNull is checked first, so the later member reads
                                    // never touch an absent cell.
                                    if (!Lattice.IsNull(thisGetLattice) && thisGetLattice.isSpawn && thisGetLattice.latticeSpawnItemType == LatticeSpawnItemType.DropEndSpawn && thisGetLattice.defulLayerCount <= 1)
                                    {
                                        canLoadItemLattice.Add(thisGetLattice);
                                    }
                                }
                            }
                            // Each candidate is drawn at random and then removed at the end of the
                            // pass, whether or not it spawned. With 4 candidates the loop runs
                            // exactly 4 times. Once the ITN phase has run in this step, it is
                            // skipped.
                            while (canLoadItemLattice.Count > 0 && !haveDoITNDefulItemCount)
                            {
                                Lattice randomSpawnLattice = canLoadItemLattice[UnityEngine.Random.Range(0, canLoadItemLattice.Count)];
                                //Get Assign Item
                                UI_ItemUI assignItemUI = GetFirstFullItemFromLattice(randomSpawnLattice);
                                // Asks GamingData for an item that may load through DropEndSpawn.
                                // A null answer just skips this cell.
                                GameLevel.LevelLoadItem canLoadItem = gamingData.GetCanLoadItemInfo(LatticeSpawnItemType.DropEndSpawn);
                                if (canLoadItem != null && assignItemUI != null)
                                {
                                    // The spawn only happens when the item about to load lists the
                                    // cell's current full item among its expand pop-compose items.
                                    // The new item is then bound to that item through
                                    // SetAssignExpandPopComposeItem.
                                    if (canLoadItem.loadItem.ContainExpandPopComposeItem(assignItemUI.item))
                                    {
                                        Lattice.LatticeLayer spawnLayer = GetLatticeLayer(canLoadItem.loadItem, canLoadItem.itemSpawnInfo, true, GetLatticeLocalPosition(randomSpawnLattice));
                                        spawnLayer.layerObject.GetComponent<UI_ItemUI>().SetAssignExpandPopComposeItem(assignItemUI.item);
                                        // The clearing coroutine is started without waiting, and
                                        // the new layer is added in the same frame, so the cell
                                        // gets its new item at once.
                                        StartCoroutine(ClearLatticeAllLayer(randomSpawnLattice));
                                        randomSpawnLattice.AddDefulLayer(spawnLayer);
                                    }
                                }
                                // Removing the drawn cell shrinks the pool, which guarantees the
                                // loop ends.
                                canLoadItemLattice.Remove(randomSpawnLattice);
                            }

                            //ITN
                            if (gameLevel.haveITNItem)
                            {
                                // GetItemDieCount is a running total; curGetITNItemCount holds how
                                // much of that total earlier ITN phases have already used.
                                int thisCount = gamingData.GetItemDieCount(gameLevel.itemITNSetting.targetItem);
                                // Example: needCount 5, 7 deaths and nothing used yet gives 7 - 0
                                // >= 5. The used count becomes 5 and the ITN phase starts. Later,
                                // with 8 deaths, 8 - 5 = 3 is below 5, so the else branch counts
                                // the ITN pieces down instead.
                                if (thisCount - curGetITNItemCount >= gameLevel.itemITNSetting.needCount)
                                {
                                    curGetITNItemCount += gameLevel.itemITNSetting.needCount;
                                    SetGameStatus(GameStatus.ITNDfulItemCount);
                                    // The bonus state returns to Gaming when done.
                                    // haveDoITNDefulItemCount then keeps this same step from
                                    // spawning again or counting the ITN pieces down.
                                    break;
                                }
                                else
                                {
                                    if (!haveDoITNDefulItemCount)
                                    {
                                        // Each tracked ITN piece loses one from its count per
                                        // step. A piece whose count falls to 1 or below is dropped
                                        // from tracking but stays on the board. Entries whose
                                        // object is gone (Unity's null test) are dropped as well.
                                        for (int i = 0; i < ITNItems.Count; i++)
                                        {
                                            UI_ItemUI thisItem = ITNItems[i];
                                            if (thisItem != null)
                                            {
                                                ITNItems[i].SetCountIncremental(-1);
                                                // After RemoveAt, the i-- makes the loop look at the
                                                // same index again, where the next element now sits.
                                                if (ITNItems[i].itemCount <= 1)
                                                {
                                                    ITNItems.RemoveAt(i);
                                                    i--;
                                                }
                                            }
                                            else
                                            {
                                                // Uses the same index correction as the branch
                                                // above.
                                                ITNItems.RemoveAt(i);
                                                i--;
                                            }
                                        }
                                    }
                                }
                            }


                            // Every item created through GetLatticeLayer with isDeathStep set is
                            // registered here and counts down one per step. The early break in the
                            // ITN branch returns before this loop, and the later re-entry on that
                            // same step runs it once.
                            for (int i = 0; i < haveDeathStepItem.Count; i++)
                            {
                                UI_ItemUI thisDeathStepItem = haveDeathStepItem[i];
                                // Decrements only; this loop removes no item and takes no action
                                // when a count reaches zero.
                                thisDeathStepItem.deathStep--;
                            }

                            
                        }

                        // Both flags are cleared so the next step starts fresh. The ITN branch's
                        // break returns before these lines, which keeps them set until Gaming is
                        // entered again.
                        haveGameStepChange = false;
                        haveDoITNDefulItemCount = false;
                    }
                }
                break;
            case GameStatus.LevelPass:
                // Rewards and the star update are applied only when this run beats the level's
                // saved star count. Replaying at the same or a lower star count pays nothing.
                if (gamingData.getCurLevelStar > gameLevel.starCount)
                {
                    GameLevelRewards levelReward = gamingData.getCurReward;
                    // Gold and diamond come straight from GamingData's reward for the stars just
                    // earned.
                    PlayerDataManger.inter.gold += levelReward.gold;
                    PlayerDataManger.inter.diamond += levelReward.diamond;
                    gameLevel.SetStar(gamingData.getCurLevelStar);
                }
                // Runs on every pass, so a pass always unlocks the next level, even when no reward
                // was paid.
                gameLevel.OpenNextLevel();
                break;
        }
    }

    /// <summary>
    /// Subscribed to onGameStepChange in Awake, after GamingData's handler. A move (-1) and an
    /// AddStep event (positive) both mark the step as changed.
    /// </summary>
    public void onGameStepChangeEvent(int changeStep)
    {
        if (changeStep != 0)
        {
            haveGameStepChange = true;
        }
    }

    /// <summary>
    /// Has no body; because Awake subscribes it, onShowGameScoreHUD always has at least one handler
    /// when the code below invokes it without a null check.
    /// </summary>
    public void onShowGameScoreHUDEvent(int score, Vector3 showPosition)
    {
    }

    /// <summary>
    /// Subscribed to onItemDie after GamingData's handler. It picks the player-kill or self-death
    /// event list according to the item's itemDeathType and starts one DoDeathSpecialEvent
    /// coroutine per entry.
    /// </summary>
    public void onItemDieEvent(UI_ItemUI dieItem, int count)
    {
        // Each DoDeathSpecialEvent reads isDoSpecialEvent, which LatticeLayerDie stores on the
        // item. A group pop therefore fires events only for the one cell chosen to carry them.
        if (dieItem.itemDeathType == ItemDeathType.PlayerToDeath)
        {
            for (int i = 0; i < dieItem.onPlayerDeathSpecialEvent.Count; i++)
            {
                StartCoroutine(DoDeathSpecialEvent( dieItem.onPlayerDeathSpecialEvent[i], dieItem));
            }
        }
        else 
        {
            for (int i = 0; i < dieItem.onSelfDeathSpecialEvent.Count; i++)
            {
                StartCoroutine(DoDeathSpecialEvent(dieItem.onSelfDeathSpecialEvent[i], dieItem));
            }
        }

        // Once the item is reported dead it no longer holds up MoveAllItem, which waits for
        // curDeathingItem to empty.
        if (curDeathingItem.Contains(dieItem))
        {
            curDeathingItem.Remove(dieItem);
        }
    }


    /// <summary>
    /// A new GamingData is created in every Awake, so the data never carries from one scene load to
    /// the next through this static.
    /// </summary>
    public static GamingData gamingData
    {
        get
        {
            return _gamingData;
        }
    }

    public GameStatus getGameStatus
    {
        get
        {
            return gameStatus;
        }
    }

    public int getComboCount
    {
        get
        {
            return comboCount;
        }
    }

    public LatticeMatrix getLatticeMatrix
    {
        get
        {
            return latticeMatrix;
        }
    }

    public List<Lattice> getHideLattices
    {
        get {
            return hideLattices;
        }
    }

    public bool isShowHideMap
    {
        get {
            return _isShowHideMap;
        }
    }

    /// <summary>
    /// Midpoint between the first and last hidden cells in load order (x outer, y inner). Example:
    /// first (1,2) and last (3,4) sit at (128,256) and (384,512), giving (256,384). One cell
    /// returns its own position; none returns zero.
    /// </summary>
    public Vector3 getHideLatticesCenterPos
    {
        get {
            // The midpoint covers only those two end cells; hidden cells that sit outside the box
            // between them do not move it.
            if (hideLattices.Count > 1)
            {
                Vector3 startPos = GetLatticeLocalPosition(hideLattices[0].x, hideLattices[0].y);
                Vector3 endPos = GetLatticeLocalPosition(hideLattices[hideLattices.Count - 1].x, hideLattices[hideLattices.Count - 1].y);
                return (endPos - startPos) * 0.5f + startPos;
            }
            else if (hideLattices.Count == 1)
            {
                return GetLatticeLocalPosition(hideLattices[0].x, hideLattices[0].y);
            }
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Progress toward the next ITN phase, e.g. "3/5": deaths of the target item since the last
    /// phase over the needed count.
    /// </summary>
    public string getITNItemString
    {
        get
        {
            // Subtracting curGetITNItemCount makes the numerator restart after each ITN phase,
            // matching the test in onGameStatusChangeEvent.
            int thisCount = gamingData.GetItemDieCount(gameLevel.itemITNSetting.targetItem) - curGetITNItemCount;
            return thisCount + "/" + gameLevel.itemITNSetting.needCount;
        }
    }

    public int replacedItemsEventCount
    {
        get {
            return replacedItemsSpecialEvents.Count;
        }
    }

    /// <summary>
    /// Returns the most recently queued event, or null when the queue is empty.
    /// </summary>
    public Item.SpecialEventSetting getLastReplacedItemsEvent
    {
        get {
            if (replacedItemsEventCount > 0)
            {
                return replacedItemsSpecialEvents[replacedItemsEventCount - 1];
            }
            else
            {
                return null;
            }
        }
    }

    public List<Lattice> getLineLattices
    {
        get
        {
            return lineLattices;
        }
    }

    public Item lastPopItem
    {
        get
        {
            return _lastPopItem;
        }
    }
    /// <summary>
    /// Any value set here is replaced in Awake for the Deful, Diamond and Crow level types.
    /// </summary>
    public static void SetGameMode(GameMode setGameMode)
    {
        _gameMode = setGameMode;
    }

    /// <summary>
    /// Awake copies _gameLevel into gameLevel, so this only affects an instance that wakes
    /// afterwards.
    /// </summary>
    public static void SetGameLevel(GameLevel setGameLevel)
    {
        _gameLevel = setGameLevel;
    }
    /// <summary>
    /// Raised by any non-zero step change and cleared at the end of the next Gaming entry.
    /// </summary>
    private bool haveGameStepChange = false;
    /// <summary>
    /// True between entering ITNDfulItemCount and the end of the Gaming entry that follows, within
    /// one step.
    /// </summary>
    private bool haveDoITNDefulItemCount = false;
    /// <summary>
    /// Backing store for gamingData; Awake creates it before subscribing its methods to the events.
    /// </summary>
    private static GamingData _gamingData;
    /// <summary>
    /// Number of consecutive match waves since the last swap. Match scores are multiplied by it, so
    /// the first wave counts once and the second twice.
    /// </summary>
    private int comboCount = 0;
    public GameLevel gameLevel;
    public Ground ground;
    public UI_ItemUI itemUI;
    public GameObject itemRoot;
    public GameObject groundRoot;
    public Camera itemCamera;
    public GameObject itemGameUI;
    public GameLevelManger gameLevelManger;
    public ItemManger itemManger;

    public POPComposeSetting popComposeSetting;
    public LinePopSetting linePopSetting;

    public GameSoundSetting gameSoundSetting;
    public GameEffectSetting gameEffectSetting;
    /// <summary>
    /// The status SetAllItemPosition stores; MoveAllItem switches to it once every moving and dying
    /// item has finished.
    /// </summary>
    private GameStatus movedGameStatus = GameStatus.Gaming;
    /// <summary>
    /// Match groups found by ComputingCompose and consumed by PopCompose. ClearPopCompose empties
    /// it and clears the cells' isInPopCompose marks.
    /// </summary>
    private List<PopLatticeList> popLatticeLists = new List<PopLatticeList>();
    /// <summary>
    /// The live board. Each cell has a stack of layers in which index 0 is the bottom layer and the
    /// last index is the top.
    /// </summary>
    private LatticeMatrix latticeMatrix = new LatticeMatrix();
    /// <summary>
    /// A parallel grid holding only ground objects, each as the single layer 0 of its cell, so
    /// DrawGroundSide can find them.
    /// </summary>
    private LatticeMatrix allGroundMatrix = new LatticeMatrix();
    /// <summary>
    /// Ground tiles of hidden cells, revealed and cleared together in DoShowHideLattice.
    /// </summary>
    private List<Ground> hideGround = new List<Ground>();
    private List<Lattice> hideLattices = new List<Lattice>();
    /// <summary>
    /// UI items whose count the ITN phase raised. Each step counts them down until their count is 1
    /// or below.
    /// </summary>
    private List<UI_ItemUI> ITNItems = new List<UI_ItemUI>();
    /// <summary>
    /// Replacement events waiting to be applied; filled by DoDeathSpecialEvent, merged and cleared
    /// by DoReplacedItem.
    /// </summary>
    private List<Item.SpecialEventSetting> replacedItemsSpecialEvents = new List<Item.SpecialEventSetting>();
    /// <summary>
    /// The move hint found by the last move check. Gaming highlights it after 4 idle seconds; null
    /// or empty means no move was found.
    /// </summary>
    private PopLatticeList whetherPopLattice = null;
    /// <summary>
    /// The first cell the player picked. Together with curTouchLattice it marks a pending swap that
    /// ComputingCompose either keeps (a match formed) or reverts.
    /// </summary>
    private Lattice curSelectLattice = null;
    private List<Lattice> lineLattices = new List<Lattice>();
    private List<UI_ItemUI> curMoveItem = new List<UI_ItemUI>();
    private List<UI_ItemUI> curDeathingItem = new List<UI_ItemUI>();
    private List<UI_ItemUI> haveDeathStepItem = new List<UI_ItemUI>();
    /// <summary>
    /// The second cell of a swap, or the cell under the pointer while tracing a line.
    /// </summary>
    private Lattice curTouchLattice = null;
    private Lattice switchLattice = null;
    /// <summary>
    /// The cell pressed on; OnLatticeInput uses it to decide whether a release counts as a click.
    /// </summary>
    private Lattice onClickLattice = null;
    private bool _isShowHideMap = false;
    /// <summary>
    /// Width and height of one cell in local units. Every grid-to-position conversion and
    /// GetLatticeFromPosition depend on it.
    /// </summary>
    private float itemSize = 128.0f;
    private int curGetITNItemCount = 0;
    private Item _lastPopItem = null;
    /// <summary>
    /// Layers marked isFllowLine that move visually to the end of a traced line. Each entry keeps
    /// its start cell so the layer can be sent back.
    /// </summary>
    private List<FllowLineItemInfo> fllowLineItemUI = new List<FllowLineItemInfo>();
    /// <summary>
    /// Each isDo flag stops a phase's coroutine from starting again while it runs, because Update
    /// calls the phase method every frame the status holds.
    /// </summary>
    private bool isDoShowHideLattice = false;
    private bool isDoITNDfulItemCount = false;
    private bool isDoComputingPopPropsSwitch = false;
    private bool isDoPopCompose = false;
    private bool isDoPopLineLattice = false;
    private bool isDoDropItem = false;
    private bool isDoSpecialTrigger = false;
    private bool isDoWhetherCanGaming = false;
    private bool isDoReplacedItem = false;
    /// <summary>
    /// True while a press that began on a valid cell is held; drag handling runs only while it is
    /// set.
    /// </summary>
    private bool isTouching = false;
    /// <summary>
    /// Time the current idle period started. Gaming compares Time.time against it for the 4-second
    /// hint.
    /// </summary>
    private float gamingTime = 0;
    /// <summary>
    /// Set once the hint is shown, so Prompt is applied once per idle period; ClearPromptLattice
    /// resets it.
    /// </summary>
    private bool isPromptedLattice = false;
    /// <summary>
    /// Set when the player presses the cell already selected, so releasing without a swap deselects
    /// it.
    /// </summary>
    private bool clearSelectLattice = false;
    private UILabel thisShowLineCountLabel = null;
    private bool isDoUsePuzzleProps = false;
    private bool isDoLevelCompose = false;
    private bool isDoClearSurplusStep = false;

    #region PublicData

    /// <summary>
    /// Not serialized, so Unity keeps no saved value for it and every run starts at LoadingGround
    /// through the field initializer.
    /// </summary>
    [System.NonSerialized]
    public GameStatus gameStatus = GameStatus.LoadingGround;

    #endregion

    /// <summary>
    /// Order matters. The instance is published, the level chosen and the managers found before
    /// GamingData is built from that level. Handlers are subscribed before anything can raise
    /// events, and the mode and board offset both depend on the chosen level.
    /// </summary>
    void Awake()
    {
        _inter = this;
        // A level set through SetGameLevel takes priority over the one assigned in the inspector.
        if (_gameLevel != null)
        {
            gameLevel = _gameLevel;
        }
        // Falls back to the GameLevelManger prefab in Resources. GetComponent here reads the
        // prefab asset itself; no instance is created.
        if (gameLevelManger == null)
        {
            GameObject thisGameLevelMangerGO = Resources.Load("GameLevelManger", typeof(GameObject)) as GameObject;
            gameLevelManger = thisGameLevelMangerGO.GetComponent<GameLevelManger>();
        }
        // With no level from either source, the first level of the first group is used.
        if (gameLevel == null)
        {
            GameObject thisGameLevelMangerGO = Resources.Load("GameLevelManger", typeof(GameObject)) as GameObject;
            gameLevel = thisGameLevelMangerGO.GetComponent<GameLevelManger>().GetGroup(0).GetLevel(0);
        }
        if (itemManger == null)
        {
            GameObject thisItemMangerGO = Resources.Load("ItemManger", typeof(GameObject)) as GameObject;
            itemManger = thisItemMangerGO.GetComponent<ItemManger>();
        }
        // Must run after gameLevel is final, since GamingData is built from it and its methods are
        // subscribed next.
        _gamingData = new GamingData(gameLevel);

        // GamingData's handlers are subscribed first, so its counts are already updated when this
        // class's own handlers read them.
        onItemLoad += gamingData.OnItemLoad;
        onItemDie += gamingData.OnItemDie;
        // onItemDieEvent runs after GamingData.OnItemDie, so GetItemDieCount already includes the
        // item.
        onItemDie += onItemDieEvent;
        onItemPop += gamingData.OnItemPop;
        onGameScoreChange += gamingData.OnGameScoreChange;
        onGameStepChange += gamingData.OnGameStepChange;
        onGameStepChange += onGameStepChangeEvent;
        onShowGameScoreHUD += onShowGameScoreHUDEvent;

        // Level types this switch does not list keep whatever _gameMode already held.
        switch (gameLevel.levelType)
        {
            case GameLevelType.Deful:
                _gameMode = GameMode.PopCompose;
                break;
            case GameLevelType.Diamond:
                _gameMode = GameMode.Line;
                break;
            case GameLevelType.Crow:
                _gameMode = GameMode.PopCompose;
                break;
        }

        // Cell x sits at x*128, so the board spans (xCount-1)*128. Shifting by -(xCount*64-64)
        // puts its middle at the origin. Example: for 9 columns the shift is -512, so column 0
        // lands at -512 and column 8 at +512.
        itemGameUI.transform.localPosition = -new Vector3(gameLevel.xCount * 64 - 64, gameLevel.yCount * 64 - 64);
    }

    void Start()
    {
        // Caps the frame rate at 60, which also sets how often Update advances the state machine.
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Events fire only when the value actually changes: external handlers first, then
    /// onGameStatusChangeEvent. That handler may call SetGameStatus again, so gameStatus can
    /// already hold a later value when this returns.
    /// </summary>
    public void SetGameStatus(GameStatus setStatus)
    {
        GameStatus lastStatus = gameStatus;
        gameStatus = setStatus;

        // Setting the current status again is a silent no-op, so repeated calls from phase
        // coroutines raise no duplicate events.
        if (lastStatus != setStatus)
        {
            if (onGameStatusChange != null)
            {
                onGameStatusChange(setStatus);
            }
            // Runs last, so external handlers see the status before this class's own reaction
            // changes it again.
            onGameStatusChangeEvent(setStatus);
        }
    }

    /// <summary>
    /// Handles exactly one status per frame. Coroutine phases run from their own callbacks, and
    /// input is polled after the status work.
    /// </summary>
    void Update()
    {
        switch (gameStatus)
        {
            case GameStatus.Wait:
                break;
            // The loading statuses are assigned directly, without SetGameStatus, so no change
            // events fire for them.
            case GameStatus.LoadingGround:
                LoadingGround();
                // The ground is built in one frame and items in the next.
                gameStatus = GameStatus.LoadingItem;
                break;
            case GameStatus.LoadingItem:
                LoadingItem();
                // Wait does nothing, so leaving it depends on another component setting StartGame
                // (or another status) through SetGameStatus.
                gameStatus = GameStatus.Wait;
                break;
            // Both branches first wait for every item to settle. Match modes then check for
            // matches; Line mode runs a drop pass first.
            case GameStatus.StartGame:
                switch (gameMode)
                {
                    case GameMode.PopCompose:
                    case GameMode.Match_3:
                        SetAllItemPosition(GameStatus.ComputingCompose);
                        break;
                    case GameMode.Line:
                        SetAllItemPosition(GameStatus.DropItem);
                        break;
                }
                break;
            case GameStatus.ShowHideLattice:
                ShowHideLattice();
                break;
            case GameStatus.ITNDfulItemCount:
                ITNDfulItemCount();
                break;
            case GameStatus.ComputingCompose:
                ComputingCompose();
                // ComputingCompose runs synchronously; an empty popLatticeLists afterwards means
                // no group matched.
                if (popLatticeLists.Count <= 0)
                {
                    ClearAllDroping();
                    comboCount = 0;
                    // Both cells set means the player has just swapped and nothing matched.
                    // SwitchLattice undoes the swap, and after the items settle play returns to
                    // Gaming without costing a step.
                    if (curSelectLattice != null && curTouchLattice != null)
                    {
                        // Cleared only when the undo succeeded; entering Gaming clears both
                        // anyway.
                        if (SwitchLattice(curTouchLattice, curSelectLattice))
                        {
                            curTouchLattice = null;
                            curSelectLattice = null;
                        }
                        SetAllItemPosition(GameStatus.Gaming);
                    }
                    else
                    {
                        SetGameStatus(GameStatus.WhetherCanGaming);
                    }
                }
                else
                {
                    // One more match wave since the last swap. PopCompose_PlayComposeAnimation
                    // multiplies each group's score by this count.
                    comboCount += 1;
                    SetGameStatus(GameStatus.PopCompose);
                    // Only the wave caused by the player's swap costs a step. Clearing the cells
                    // stops cascade waves from charging again.
                    if (curSelectLattice != null && curTouchLattice != null)
                    {
                        onGameStepChange(-1);
                        curTouchLattice = null;
                        curSelectLattice = null;
                    }
                }
                break;
            case GameStatus.ComputingPopPropsSwitch:
                ComputingPopPropsSwitch();
                break;
            case GameStatus.PopCompose:
                PopCompose();
                break;
            case GameStatus.PopLineLattice:
                PopLineLattice();
                break;
            case GameStatus.DropItem:
                DropItem();
                break;
            case GameStatus.SpecialTrigger:
                SpecialTrigger();
                break;
            case GameStatus.WhetherCanGaming:
                WhetherCanGaming();
                break;
            // Reached when the move check finds no move; RearrangeItem shuffles the movable items.
            case GameStatus.RearrangeItem:
                Debug.Log("Null Compose");
                RearrangeItem();
                SetGameStatus(GameStatus.ComputingCompose);
                break;
            case GameStatus.Replaceditem:
                Replaceditem();
                break;
            case GameStatus.MoveAllItem:
                MoveAllItem();
                break;
            case GameStatus.Gaming:
                Gaming();
                bool isPass = false;
                // The pass test comes before the step test, so a final move that meets the goal
                // passes instead of losing.
                switch (gameLevel.passType)
                {
                    case GameLevelPassType.Score:
                        if (gamingData.IsMeetGetScore)
                        {
                            SetGameStatus(GameStatus.LevelCompose);
                            isPass = true;
                        }
                        break;
                    case GameLevelPassType.PopItem:
                        if (gamingData.IsMeetGetItem)
                        {
                            SetGameStatus(GameStatus.LevelCompose);
                            isPass = true;
                        }
                        break;
                    case GameLevelPassType.PopItemTotal:
                        if (gamingData.IsMeetGetItemTotal)
                        {
                            SetGameStatus(GameStatus.LevelCompose);
                            isPass = true;
                        }
                        break;
                    case GameLevelPassType.ScoreAndStepRunOut:
                        if (gamingData.IsMeetGetScoreAndStepRunout)
                        {
                            SetGameStatus(GameStatus.LevelCompose);
                            isPass = true;
                        }
                        break;
                }
                // Steps at or below zero with the goal unmet ends the level as lost.
                if (gamingData.getGameStep <= 0 && !isPass)
                {
                    SetGameStatus(GameStatus.LevelLose);
                }
                break;
            case GameStatus.ChooseUseProps:
                ChooseUseProps();
                break;
            case GameStatus.LevelCompose:
                LevelCompose();
                break;
            case GameStatus.ClearSurplusStep:
                ClearSurplusStep();
                break;
            case GameStatus.LevelPass:
                break;
            case GameStatus.LevelPassClearing:
                break;
            case GameStatus.LevelLose:
                break;
            case GameStatus.GameOver:
                break;
        }

        // Runs every frame in every status, so the lattice input events fire even while a phase is
        // animating.
        OnLatticeInput();
    }
    
    /// <summary>
    /// Turns mouse button 0 into down, drag, up and click events on cells. Drag events fire only
    /// while isTouching is set. A click fires on release over any cell, as long as the pressed cell
    /// was not left during an active drag.
    /// </summary>
    void OnLatticeInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Cleared on every press, so a press off the board can never produce a click later.
            onClickLattice = null;
            Lattice touchLattice = GetTouchLattice();
            if (!Lattice.IsNull(touchLattice))
            {
                onClickLattice = touchLattice;
                if (onMouseDownLattice != null)
                {
                    onMouseDownLattice(touchLattice);
                }
            }
        }
        // isTouching is set by the Gaming input handlers, so drag events come only from a press
        // that began on a valid cell.
        if (Input.GetMouseButton(0) && isTouching)
        {
            Lattice inLattice = GetTouchLattice();
            if (!Lattice.IsNull(inLattice))
            {
                // Moving onto a different cell during a drag cancels the pending click.
                if (inLattice != onClickLattice)
                {
                    onClickLattice = null;
                }
                if (onMouseLattice != null)
                {
                    onMouseLattice(inLattice);
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            Lattice upLattice = GetTouchLattice();
            if (!Lattice.IsNull(upLattice))
            {
                if (onMouseUpLattice != null)
                {
                    onMouseUpLattice(upLattice);
                }
                // The release cell is not compared to the pressed cell; a click that survived the
                // drag check fires with the originally pressed cell.
                if (onClickLattice != null && onMouseClickLattice != null)
                {
                    onMouseClickLattice(onClickLattice);
                }
            }
        }
    }

    #region LoadData
    /// <summary>
    /// Fills both matrices with the level's size and copies each authored cell into the live board.
    /// Every non-null cell gets a Ground object. Hidden cells are collected for the later reveal,
    /// and each ground object is stored in allGroundMatrix so DrawGroundSide can reach it.
    /// </summary>
    void LoadingGround()
    {
        latticeMatrix.CreateLattices(gameLevel.xCount, gameLevel.yCount);
        allGroundMatrix.CreateLattices(gameLevel.xCount, gameLevel.yCount);
        for (int x = 0; x < gameLevel.xCount; x++)
        {
            for (int y = 0; y < gameLevel.yCount; y++)
            {
                Lattice getLattice = gameLevel.GetLattice(x, y);
                // Copy takes the authored cell's settings. SetXY then stamps the grid position,
                // which the rest of the class reads through Lattice.x and Lattice.y.
                latticeMatrix.GetLattice(x, y).Copy(getLattice);
                latticeMatrix.GetLattice(x, y).SetXY(x, y);

                Lattice setLattice = latticeMatrix.GetLattice(x, y);
                if (!setLattice.isNull)
                {
                    // Grounds are parented to groundRoot and items to itemRoot, so both layers
                    // share one coordinate grid.
                    GameObject groundObject = NGUITools.AddChild(groundRoot, ground.gameObject);
                    Ground thisGround = groundObject.GetComponent<Ground>();
                    // Hidden cells keep their ground object but stay in hideLattices until
                    // DoShowHideLattice reveals them.
                    if (setLattice.isHide)
                    {
                        hideGround.Add(thisGround);
                        hideLattices.Add(setLattice);
                    }
                    // The parity of |x-y| equals the parity of x+y, which gives a checkerboard.
                    // Example: (2,5) has difference 3, odd, and is white; (2,4) has difference 2
                    // and is light grey.
                    int diagonal = Mathf.Abs(x - y);
                    Color setColor = (diagonal % 2 == 1 ? Color.white : new Color(0.8f, 0.8f, 0.8f, 1.0f));
                    thisGround.SetColor(setColor);
                    groundObject.transform.localPosition = new Vector3(x * itemSize, y * itemSize);
                    // The ground is told whether its cell collects DropProps
                    // (isGetDropItemLattice) and whether it starts hidden.
                    thisGround.SetGround(getLattice.isGetDropItemLattice, getLattice.isHide, gameLevel.getGroundSetting);
                    // Wraps the ground in a layer so allGroundMatrix can be read with the same
                    // layer accessors as the board.
                    Lattice.LatticeLayer addLayer = new Lattice.LatticeLayer();
                    addLayer.layerObject = thisGround.gameObject;
                    Lattice twoDimensionalLattice = allGroundMatrix.GetLattice(x, y);
                    twoDimensionalLattice.AddDefulLayer(addLayer);
                }
            }
        }
        DrawGroundSide();
    }

    /// <summary>
    /// Draws borders on each side of a ground tile whose neighbour in the live board is absent. It
    /// runs after loading and again after hidden cells are revealed, since the board's shape can
    /// change.
    /// </summary>
    void DrawGroundSide()
    {
        for (int x = 0; x < latticeMatrix.xCount; x++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                Lattice thisLattice = allGroundMatrix.GetLattice(x, y);
                if (!Lattice.IsNull(thisLattice) && thisLattice.defulLayerCount > 0)
                {
                    Ground thisGround = thisLattice.GetDefulLayer(0).layerObject.GetComponent<Ground>();
                    if (thisGround != null)
                    {
                        // The four flags are in Up, Left, Right, Down order, and each is true
                        // where no neighbouring cell exists.
                        thisGround.DrawSide(Lattice.IsNull(latticeMatrix.GetLattice(x, y, LatticeMatrixDirection.Up)), Lattice.IsNull(latticeMatrix.GetLattice(x, y, LatticeMatrixDirection.Left)), Lattice.IsNull(latticeMatrix.GetLattice(x, y, LatticeMatrixDirection.Right)), Lattice.IsNull(latticeMatrix.GetLattice(x, y, LatticeMatrixDirection.Down)));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills every cell that exists in the level data. Cells with authored layers get those first,
    /// plus a random Deful item if none of them is full. Cells with no authored layer get only a
    /// random Deful item.
    /// </summary>
    void LoadingItem()
    {
        for (int x = 0; x < gameLevel.xCount; x++)
        {
            for (int y = 0; y < gameLevel.yCount; y++)
            {
                Lattice level_Lattice = gameLevel.GetLattice(x, y);
                Lattice createLattice = latticeMatrix.GetLattice(x, y);
                // Existence is tested on the level's cell, not on the live one, so the two must
                // agree for createLattice to be usable.
                if (!Lattice.IsNull(level_Lattice))
                {
                    if (level_Lattice.defulLayerCount > 0)
                    {
                        LatticeLoadLevelDataItem(createLattice);
                        // A cell with only non-full authored layers, such as a background layer,
                        // still gets a random full item on top.
                        if (!IsFullLattice(createLattice))
                        {
                            RandomLoadLatticeFullItem(createLattice);
                        }
                    }
                    else
                    {
                        // Empty authored cells always receive one random Deful item chosen by
                        // GamingData.
                        RandomLoadLatticeFullItem(createLattice);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds one item of type Deful picked by GamingData and places it straight on the cell's
    /// position, without a fall.
    /// </summary>
    void RandomLoadLatticeFullItem(Lattice addLattice)
    {
        Lattice.LatticeLayer addNewLayer = GetLatticeLayerInGameLevel(ItemType.Deful);
        addLattice.AddDefulLayer(addNewLayer);
        addNewLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(addLattice.x, addLattice.y);
    }

    /// <summary>
    /// Recreates every authored layer of the cell in order, bottom first. It is used at load and
    /// again when hidden cells are revealed.
    /// </summary>
    void LatticeLoadLevelDataItem(Lattice thisLattice)
    {
        Lattice levelLattice = gameLevel.GetLattice(thisLattice.x, thisLattice.y);
        for (int i = 0; i < levelLattice.defulLayerCount; i++)
        {
            Lattice.LatticeLayer getLayer = levelLattice.GetDefulLayer(i);
            if (getLayer.layerObject != null)
            {
                // The new item comes from the Item component on the authored layer object, with
                // that layer's spawn info.
                Lattice.LatticeLayer addNewLayer = GetLatticeLayer(getLayer.layerObject.GetComponent<Item>(), getLayer.itemSpawnInfo);
                thisLattice.AddDefulLayer(addNewLayer);
                // Multi-cell items are centred on their footprint. A 2x2 item at (3,1) goes to
                // (448,192), not (384,128).
                addNewLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(thisLattice.x, thisLattice.y, getLayer.itemSpawnInfo.width, getLayer.itemSpawnInfo.high);
            }
        }
    }

    /// <summary>
    /// Update calls this every frame while the status is ShowHideLattice; the flag lets the reveal
    /// coroutine start only once.
    /// </summary>
    void ShowHideLattice()
    {
        if (!isDoShowHideLattice)
        {
            isDoShowHideLattice = true;
            StartCoroutine(DoShowHideLattice());
        }
        
    }

    /// <summary>
    /// First every cell holding the required item anywhere in its stack is popped, one at a time.
    /// After a 0.7-second pause the hidden cells are revealed, their authored items loaded and
    /// their ground tiles shown. The border is redrawn and play continues through DropItem so the
    /// new cells settle.
    /// </summary>
    IEnumerator DoShowHideLattice()
    {
        for (int x = 0; x < latticeMatrix.xCount; x++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                if (!Lattice.IsNull(thisLattice))
                {
                    // Scans the whole stack, not just the top layer, for hideMapSetting.needItem.
                    if (IsHaveItemInThisLattice(thisLattice, gameLevel.hideMapSetting.needItem))
                    {
                        // isPop false: these pops do not set off side pops on neighbouring cells.
                        yield return StartCoroutine(LatticePop(thisLattice, false, null, GamePopType.DefulPop));
                    }
                }
            }
        }
        // Leaves time for the pop animations before the map appears.
        yield return new WaitForSeconds(0.7f);
        AudionManger.inter.Play(gameSoundSetting.showMapSound);
        // The cells lose isHide first and then receive their authored items.
        for (int i = 0; i < hideLattices.Count; i++)
        {
            Lattice thisLattice = hideLattices[i];
            thisLattice.isHide = false;
            LatticeLoadLevelDataItem(thisLattice);
        }
        for (int i = 0; i < hideGround.Count; i++)
        {
            hideGround[i].Show();
        }
        DrawGroundSide();
        // Emptying both lists makes the reveal condition in onGameStatusChangeEvent fail from now
        // on.
        hideGround.Clear();
        hideLattices.Clear();
        _isShowHideMap = true;
        // A drop pass follows, so the new cells and any gaps left by the pops settle before the
        // next match check.
        SetGameStatus(GameStatus.DropItem);
        isDoShowHideLattice = false;
    }

    /// <summary>
    /// Same one-start guard as ShowHideLattice.
    /// </summary>
    void ITNDfulItemCount()
    {
        if (!isDoITNDfulItemCount)
        {
            isDoITNDfulItemCount = true;
            StartCoroutine(DoITNDfulItemCount());
        }
    }

    /// <summary>
    /// Raises the count on a random share of the board's target pieces. The candidates are cells
    /// whose top Deful item GamingData marks as a Deful target. Each gains the level's ITN amount
    /// with a chance that shrinks as candidates grow. The phase ends by setting Gaming, so a caller
    /// that sets another status afterwards overrides it.
    /// </summary>
    IEnumerator DoITNDfulItemCount()
    {
        AudionManger.inter.Play(gameSoundSetting.ITNSound);
        // The value used when there are no candidates; the loop below then does nothing anyway.
        float ITNChance = 0.4f;
        List<UI_ItemUI> allCanITNItems = new List<UI_ItemUI>();
        for (int x = 0; x < latticeMatrix.xCount; x++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                // Only the topmost Deful layer of each cell is considered.
                Lattice.LatticeLayer thisDefulLayer = GetDefulItemUILayerFromLattice(thisLattice);
                if (thisDefulLayer != null)
                {
                    UI_ItemUI thisItemUI = thisDefulLayer.layerObject.GetComponent<UI_ItemUI>();
                    // The piece qualifies only if GamingData.IsDefulTargetItem accepts its item.
                    if (gamingData.IsDefulTargetItem(thisItemUI.item))
                    {
                        allCanITNItems.Add(thisItemUI);
                    }
                }
            }
        }

        // chance = 10 / candidates, clamped to [0.4, 1]. Example: 5 candidates give 2.0, capped to
        // 1 (all of them). 20 give 0.5. 40 give 0.25, raised to 0.4.
        if (allCanITNItems.Count > 0)
        {
            ITNChance = 10.0f / allCanITNItems.Count;
            ITNChance = ITNChance > 1.0f ? 1.0f : ITNChance;
            ITNChance = ITNChance < 0.4f ? 0.4f : ITNChance;
        }

        // A level ITN setting of zero or less falls back to +2 per chosen piece.
        int incrementalCount = gameLevel.itemITNSetting.ITN;
        incrementalCount = incrementalCount <= 0 ? 2 : incrementalCount;
        for(int i = 0; i < allCanITNItems.Count; i ++)
        {
            UI_ItemUI thisItemUI = allCanITNItems[i];
            // Each candidate is rolled independently, so the number raised varies from run to run.
            if (UnityEngine.Random.Range(0.0f, 1.0f) < ITNChance)
            {
                thisItemUI.SetCountIncremental(incrementalCount);
                thisItemUI.SetGamingType(ItemGaingType.Show, UnityEngine.Random.Range(0.0f, 0.3f));
                // Tracked once even if raised again, so the step countdown in
                // onGameStatusChangeEvent treats it as one piece.
                if (!ITNItems.Contains(thisItemUI))
                    ITNItems.Add(thisItemUI);
            }
        }
        // Waits 0.4 seconds for the Show animations, which start at random delays up to 0.3
        // seconds.
        yield return new WaitForSeconds(0.4f);
        isDoITNDfulItemCount = false;
        SetGameStatus(GameStatus.Gaming);
    }

    /// <summary>
    /// Finds every match group on the board. Patterns are tried from the highest index down, so
    /// higher-index patterns claim cells first. Each pattern is anchored at every cell as its
    /// bottom-left corner. A found group marks its cells isInPopCompose so later patterns skip
    /// them, then extends along its edges with runs of the same item.
    /// </summary>
    void ComputingCompose()
    {
        ClearPopCompose();
        // Cells taken by a higher-index pattern are unavailable to lower ones, so each cell ends
        // up in at most one group.
        for (int k = popComposeSetting.POPComposeCount - 1; k >= 0; k --)
        {
            POPComposeSetting.POPCompose compose = popComposeSetting.GetPopCompose(k);
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                for (int x = 0; x < latticeMatrix.xCount; x++)
                {
                    Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                    // An already claimed anchor is skipped. GetPopLatticeList would reject it
                    // anyway, since it refuses any claimed cell.
                    if (!thisLattice.isInPopCompose)
                    {
                        // Copies the pattern-sized window of the board starting at (x,y).
                        LatticeMatrix thisCM = GetComposeMatrix(x, y, compose);
                        PopLatticeList listLattices = GetPopLatticeList(thisCM, compose);
                        if (listLattices != null)
                        {
                            // Claims the cells and removes them from any group found earlier, so
                            // no cell sits in two lists.
                            for (int i = 0; i < listLattices.latticeCount; i++)
                            {
                                Lattice getLattice = listLattices.GetLattice(i);
                                getLattice.isInPopCompose = true;
                                // Keeps every cell in at most one list.
                                RemoveLatticeInPopLatticeList(getLattice);
                            }
                            // Adds runs of the same item lying past the pattern's edges, so a
                            // 5-in-a-row matched by a 3-pattern pops as one group of 5.
                            List<Lattice> extendLattice = GetComposeExtendLattices(thisCM, compose, listLattices.popItem);
                            //Exband
                            for (int i = 0; i < extendLattice.Count; i++)
                            {
                                Lattice get_Lattice = extendLattice[i];
                                if (!listLattices.Contains(get_Lattice))
                                {
                                    get_Lattice.isInPopCompose = true;
                                    listLattices.AddLattice(get_Lattice);
                                }
                                else
                                {
                                    Debug.Log("Comtains:(" + get_Lattice.x + "," + get_Lattice.y + ")");
                                }
                            }
                            // The group is stored with its pattern and popItem for PopCompose to
                            // act on.
                            popLatticeLists.Add(listLattices);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops the cell from every stored group.
    /// </summary>
    void RemoveLatticeInPopLatticeList(Lattice removeLattice)
    {
        for (int i = 0; i < popLatticeLists.Count; i ++)
        {
            PopLatticeList getLatticeList = popLatticeLists[i];
            if (getLatticeList.Contains(removeLattice))
            {
                getLatticeList.Remove(removeLattice);
            }
        }
    }

    /// <summary>
    /// Collects the pattern's end cells: one with a pattern neighbour on one side and none on the
    /// opposite side, facing away. From each it walks outward through cells with the same compose
    /// item that are not yet claimed. Example: a row pattern on x=2..4, with equal items at 5 and 6
    /// and a different one at 7, returns cells 5 and 6.
    /// </summary>
    List<Lattice> GetComposeExtendLattices(LatticeMatrix matrix, POPComposeSetting.POPCompose compose, Item sameItem)
    {
        List<Lattice> sameLattices = new List<Lattice>();
        List<SideLatticesInfo> curSideLattice = new List<SideLatticesInfo>();
        for (int i = 0; i < compose.xCount; i++)
        {
            for (int j = 0; j < compose.yCount; j++)
            {
                Lattice getLattice = compose.GetLattice(i, j);
                if (!Lattice.IsNull(getLattice))
                {
                    // Up end: nothing in the pattern above, something below. The three checks that
                    // follow test the other directions the same way.
                    if (Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Up)) && !Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Down)))
                    {
                        curSideLattice.Add(new SideLatticesInfo(matrix.GetLattice(i, j), LatticeMatrixDirection.Up));
                    }
                    if (!Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Up)) && Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Down)))
                    {
                        curSideLattice.Add(new SideLatticesInfo(matrix.GetLattice(i, j), LatticeMatrixDirection.Down));
                    }
                    if (Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Left)) && !Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Right)))
                    {
                        curSideLattice.Add(new SideLatticesInfo(matrix.GetLattice(i, j), LatticeMatrixDirection.Left));
                    }
                    if (!Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Left)) && Lattice.IsNull(compose.GetLattice(i, j, LatticeMatrixDirection.Right)))
                    {
                        curSideLattice.Add(new SideLatticesInfo(matrix.GetLattice(i, j), LatticeMatrixDirection.Right));
                    }
                }
            }
        }

        // Each entry is tested once. On a match it is replaced by the next cell in the same
        // direction, so each walk stops at the first cell that differs, is claimed or is off the
        // board.
        while (curSideLattice.Count > 0)
        {
            for (int i = 0; i < curSideLattice.Count; i++)
            {
                SideLatticesInfo checkInfo = curSideLattice[i];
                Lattice sideLattice = latticeMatrix.GetLattice(checkInfo.thisLattice, checkInfo.direction);
                UI_ItemUI itemUI = GetFirstFullItemFromLattice(sideLattice);
                // IsSameComposeItem is false for an empty or missing cell, and the && stops
                // evaluation there, so isInPopCompose is read only on a real cell.
                if (IsSameComposeItem(itemUI, sameItem) && !sideLattice.isInPopCompose)
                {
                    curSideLattice.Add(new SideLatticesInfo(sideLattice, checkInfo.direction));
                    sameLattices.Add(sideLattice);
                }
                // The processed entry is removed; new entries go on the end, so the outer while
                // ends once no walk can continue.
                curSideLattice.RemoveAt(i);
            }
        }
        Debug.Log("ExtendCount:" + sameLattices.Count);
        return sameLattices;
    }

    /// <summary>
    /// Same one-start guard pattern.
    /// </summary>
    void ComputingPopPropsSwitch()
    {
        if (!isDoComputingPopPropsSwitch)
        {
            isDoComputingPopPropsSwitch = true;
            StartCoroutine(DoComputingPopPropsSwitch());
        }
    }

    /// <summary>
    /// Resolves a player swap where at least one cell holds a PopProps layer. A SamePop with a
    /// plain item clears that item. Line with Line gives a cross, Line with Bomb a three-wide band.
    /// Bomb with Bomb clears a 5x5 square, and SamePop combinations act across the board. A combo
    /// costs a step and continues with DropItem; otherwise ComputingCompose handles the swap as a
    /// normal move.
    /// </summary>
    IEnumerator DoComputingPopPropsSwitch()
    {
        bool havePopPropsCompose = false;
        // Without both cells there is nothing to combine, so the swap goes to the normal match
        // check.
        if (Lattice.IsNull (curSelectLattice) || Lattice.IsNull(curTouchLattice))
        {
            SetGameStatus(GameStatus.ComputingCompose);
        }
        else
        {
            //Process Defult switch script Props
            if (IsHavePopPropLattice (curSelectLattice) && !IsHavePopPropLattice (curTouchLattice))
            {
                Lattice.LatticeLayer curSelectPopPropsLayer = GetPropsLayerFromLattice(curSelectLattice);
                UI_ItemUI curSelectItemUI = curSelectPopPropsLayer.layerObject.GetComponent<UI_ItemUI>();
                // Only SamePop reacts to a plain partner here. Other prop types fall through to
                // the normal match check, where line and bomb props can take part in an ordinary
                // match.
                if (curSelectItemUI.popPropsType == PopPropsType.SamePop)
                {
                    Lattice.LatticeLayer curTouchDefulLayer = GetDefulItemUILayerFromLattice(curTouchLattice);
                    if (curTouchDefulLayer != null)
                    {
                        // The touched cell's Deful layer may be missing, in which case nothing
                        // happens and no step is charged.
                        yield return StartCoroutine(LatticePop(curSelectLattice, true, curTouchDefulLayer.layerObject.GetComponent<UI_ItemUI>().item, GamePopType.DefulPop));
                        havePopPropsCompose = true;
                    }
                }
            }
            // The same rule with the roles swapped, so the SamePop can be on either side of the
            // swap.
            if (!IsHavePopPropLattice(curSelectLattice) && IsHavePopPropLattice(curTouchLattice))
            {
                Lattice.LatticeLayer curTouchPopPropsLayer = GetPropsLayerFromLattice(curTouchLattice);
                UI_ItemUI curTouchItemUI = curTouchPopPropsLayer.layerObject.GetComponent<UI_ItemUI>();
                if (curTouchItemUI.popPropsType == PopPropsType.SamePop)
                {
                    Lattice.LatticeLayer curSelectDefulLayer = GetDefulItemUILayerFromLattice(curSelectLattice);
                    if (curSelectDefulLayer != null)
                    {
                        yield return StartCoroutine(LatticePop(curTouchLattice, true, curSelectDefulLayer.layerObject.GetComponent<UI_ItemUI>().item, GamePopType.DefulPop));
                        havePopPropsCompose = true;
                    }
                }
            }
            // From here on both cells hold props. The Deful layers below them may be absent, which
            // is why their UI items can be null.
            if (IsHavePopPropLattice(curSelectLattice) && IsHavePopPropLattice(curTouchLattice)) //Process Script Props Switch
            {
                Lattice.LatticeLayer curSelectDefulLayer = GetDefulItemUILayerFromLattice(curSelectLattice);
                Lattice.LatticeLayer curTouchDefulLayer = GetDefulItemUILayerFromLattice(curTouchLattice);
                // Null when the cell has no Deful layer under its prop.
                UI_ItemUI curSelectDefulItemUI = curSelectDefulLayer == null ? null : curSelectDefulLayer.layerObject.GetComponent<UI_ItemUI>();
                UI_ItemUI curTouchDefulItemUI = curTouchDefulLayer == null ? null : curTouchDefulLayer.layerObject.GetComponent<UI_ItemUI>();

                Lattice.LatticeLayer curSelectPopPropsLayer = GetPropsLayerFromLattice(curSelectLattice);
                Lattice.LatticeLayer curTouchPopPropsLayer = GetPropsLayerFromLattice(curTouchLattice);
                UI_ItemUI curSelectItemUI = curSelectPopPropsLayer.layerObject.GetComponent<UI_ItemUI>();
                UI_ItemUI curTouchItemUI = curTouchPopPropsLayer.layerObject.GetComponent<UI_ItemUI>();

                //Process Line Props
                if (curSelectItemUI.popPropsType == PopPropsType.VerticalPop || curSelectItemUI.popPropsType == PopPropsType.HorizontalPop)
                {
                    if (curTouchItemUI.popPropsType == PopPropsType.VerticalPop || curTouchItemUI.popPropsType == PopPropsType.HorizontalPop)
                    {
                        // The selected prop leaves its cell and goes back to the pool instead of
                        // dying, so it raises no pop event.
                        curSelectLattice.RemoveDefulLayer(curSelectPopPropsLayer);
                        ItemObjectMangerPool.inter.HideObject(curSelectItemUI);
                        Vector3 popPosition = GetLatticeLocalPosition(curTouchLattice.x, curTouchLattice.y);
                        Lattice.LatticeLayer newPopLayer = null;
                        // Vertical touched gets a horizontal added, and horizontal touched gets a
                        // vertical, making the result a cross centred on the touched cell.
                        if (curTouchItemUI.popPropsType == PopPropsType.VerticalPop)
                        {
                            newPopLayer = GetLatticeLayer(itemManger.GetItem(PopPropsType.HorizontalPop));
                        }
                        if (curTouchItemUI.popPropsType == PopPropsType.HorizontalPop)
                        {
                            newPopLayer = GetLatticeLayer(itemManger.GetItem(PopPropsType.VerticalPop));
                        }
                        if (newPopLayer != null)
                        {
                            newPopLayer.layerObject.transform.localPosition = popPosition;
                            curTouchLattice.AddDefulLayer(newPopLayer);
                            // Popping the touched cell works through its stack from the top,
                            // starting with the newly added prop.
                            yield return StartCoroutine(LatticePop(curTouchLattice, true, curTouchDefulLayer.layerObject.GetComponent<UI_ItemUI>().item, GamePopType.DefulPop));
                        }
                        havePopPropsCompose = true;
                    }
                }

                //Process Line&Bomb Props
                if (((curSelectItemUI.popPropsType == PopPropsType.VerticalPop || curSelectItemUI.popPropsType == PopPropsType.HorizontalPop) && curTouchItemUI.popPropsType == PopPropsType.Bomb) || (curSelectItemUI.popPropsType == PopPropsType.Bomb && (curTouchItemUI.popPropsType == PopPropsType.VerticalPop || curTouchItemUI.popPropsType == PopPropsType.HorizontalPop)))
                {
                    List<Lattice> toPopLattices = new List<Lattice>();
                    Item addPopPropItem = null;
                    // Only one of the two props is a line prop, so exactly one of the two band
                    // blocks runs.
                    if (curSelectItemUI.popPropsType == PopPropsType.VerticalPop || curTouchItemUI.popPropsType == PopPropsType.VerticalPop)
                    {
                        addPopPropItem = itemManger.GetItem(PopPropsType.VerticalPop);
                        int startXPos = 0;
                        int addCount = 3;
                        // Band start and width: centre column minus one with width 3, cut to 2 at
                        // either edge. Example with a 9-wide row starting at 0: x=4 gives columns
                        // 3..5, x=0 gives 0..1 and x=8 gives 7..8.
                        if (curTouchLattice.x > GetMatrixWidth(curTouchLattice.y).startPos)
                        {
                            startXPos = (curTouchLattice.x - 1);
                        }
                        else
                        {
                            addCount = 2;
                        }
                        // At the last column (length-1) only the current column and the one to its
                        // left remain.
                        if (curTouchLattice.x >= (GetMatrixWidth(curTouchLattice.y).length - 1))
                        {
                            addCount = 2;
                        }
                        // addCount becomes the exclusive end column: start + width.
                        addCount += startXPos;
                        for (int addY = 0; addY < latticeMatrix.yCount; addY++)
                        {
                            // Every row is included, so the band covers the full height; the
                            // touched cell itself is excluded.
                            for (int addX = startXPos; addX < addCount; addX++)
                            {
                                Lattice addPopLattice = latticeMatrix.GetLattice(addX, addY);
                                if (!Lattice.IsNull(addPopLattice) && addPopLattice != curTouchLattice)
                                {
                                    toPopLattices.Add(addPopLattice);
                                }
                            }
                        }
                    }

                    // The horizontal case mirrors the vertical one, using row bounds from
                    // GetMatrixHeight.
                    if (curSelectItemUI.popPropsType == PopPropsType.HorizontalPop || curTouchItemUI.popPropsType == PopPropsType.HorizontalPop)
                    { 
                        addPopPropItem = itemManger.GetItem(PopPropsType.HorizontalPop);
                        int startYPos = 0;
                        int addCount = 3;
                        if (curTouchLattice.y > GetMatrixHeight(curTouchLattice.x).startPos)
                        {
                            startYPos = (curTouchLattice.y - 1);
                        }
                        else
                        {
                            addCount = 2;
                        }
                        if (curTouchLattice.y >= (GetMatrixHeight(curTouchLattice.x).length - 1))
                        {
                            addCount = 2;
                        }
                        addCount += startYPos;
                        for (int addX = 0; addX < latticeMatrix.xCount; addX++)
                        {
                            for (int addY = startYPos; addY < addCount; addY++)
                            {
                                Lattice addPopLattice = latticeMatrix.GetLattice(addX, addY);
                                if (!Lattice.IsNull(addPopLattice) && addPopLattice != curTouchLattice)
                                {
                                    toPopLattices.Add(addPopLattice);
                                }
                            }
                        }
                    }

                    // The line prop is moved onto the bomb's cell when the bomb was touched, so
                    // the combined effect always starts from curTouchLattice.
                    if (curTouchItemUI.popPropsType == PopPropsType.Bomb)
                    {
                        // effectSize is set to 2 by 3 on the line prop, whichever side it started
                        // on.
                        curSelectItemUI.effectSize = new Vector2(2, 3);
                        curSelectLattice.RemoveDefulLayer(curSelectPopPropsLayer);
                        curSelectItemUI.transform.localPosition = GetLatticeLocalPosition(curTouchLattice);
                        curTouchLattice.AddDefulLayer(curSelectPopPropsLayer);
                    }
                    else
                    {
                        curTouchItemUI.effectSize = new Vector2(2, 3);
                    }
                    // The touched cell goes first and is awaited. The band's plain cells then pop
                    // concurrently, and cells holding props pop afterwards one at a time so their
                    // own effects can cascade.
                    yield return StartCoroutine(LatticePop(curTouchLattice, true, curTouchDefulItemUI.item, GamePopType.DefulPop));
                    List<Lattice> havePropLattice = new List<Lattice>();
                    // Cells without a prop are started without waiting.
                    for (int i = 0; i < toPopLattices.Count; i ++)
                    {
                        Lattice thisLattice = toPopLattices[i];
                        if (GetPropsLayerFromLattice (thisLattice) == null)
                        {
                            StartCoroutine(LatticePop(thisLattice, false, curTouchDefulItemUI.item, GamePopType.HorizontalPop));
                        }
                        else
                        {
                            havePropLattice.Add(thisLattice);
                        }
                    }
                    // Prop cells are awaited in turn so each prop's effect finishes before the
                    // next starts.
                    for (int i = 0; i < havePropLattice.Count; i++)
                    {
                        yield return StartCoroutine(LatticePop(havePropLattice[i], false, curTouchDefulItemUI.item, GamePopType.HorizontalPop));
                    }
                    havePopPropsCompose = true;
                }

                //Process Bomb Switch Bomb
                if (curSelectItemUI.popPropsType == PopPropsType.Bomb && curTouchItemUI.popPropsType == PopPropsType.Bomb)
                {
                    // A range of 3 covers centre ±2 in both directions, up to 25 cells.
                    List<Lattice> getRangeLattices = GetRangeLattices(curTouchLattice, 3);
                    List<Lattice> defulRangeLattices = new List<Lattice>();
                    List<Lattice> propsRangeLattices = new List<Lattice>();
                    // Both bomb cells are left out; they are popped explicitly afterwards.
                    for (int i = 0; i < getRangeLattices.Count; i ++)
                    {
                        Lattice thisGetRangeLattice = getRangeLattices[i];
                        if (thisGetRangeLattice != curSelectLattice && thisGetRangeLattice != curTouchLattice)
                        {
                            if (IsHavePopPropLattice(thisGetRangeLattice))
                            {
                                propsRangeLattices.Add(thisGetRangeLattice);
                            }
                            else
                            {
                                defulRangeLattices.Add(thisGetRangeLattice);
                            }
                        }
                    }
                    // Plain cells are started together without waiting.
                    for (int i = 0; i < defulRangeLattices.Count; i++)
                    {
                        Lattice thisGetRangeLattice = defulRangeLattices[i];
                        StartCoroutine(LatticePop(thisGetRangeLattice, true, null, GamePopType.DefulPop));
                    }
                    // The score is a fixed 3000, not based on item scores.
                    onGameScoreChange(3000);
                    onShowGameScoreHUD(3000, GetLatticeLocalPosition(curTouchLattice));
                    AudionManger.inter.Play(gameSoundSetting.twoBombPopSound);
                    curTouchLattice.GetLastDefulLayer().layerObject.GetComponent<UI_ItemUI>().AddEffect(gameEffectSetting.bigBombEffect);
                    // The bombs are popped after the plain cells have started, and each is
                    // awaited.
                    yield return StartCoroutine(LatticePop(curSelectLattice, true, null, GamePopType.DefulPop));
                    yield return StartCoroutine(LatticePop(curTouchLattice, true, null, GamePopType.DefulPop));
                    // The Bomb pop type makes line and bomb props in the square that have
                    // isPropsCanPop false stop the sweep at their layer.
                    for (int i = 0; i < propsRangeLattices.Count; i++)
                    {
                        Lattice thisGetRangeLattice = propsRangeLattices[i];
                        yield return StartCoroutine(LatticePop(thisGetRangeLattice, true, null, GamePopType.Bomb));
                    }
                    havePopPropsCompose = true;
                }

                //Process Line & Same
                if (((curSelectItemUI.popPropsType == PopPropsType.VerticalPop || curSelectItemUI.popPropsType == PopPropsType.HorizontalPop) && curTouchItemUI.popPropsType == PopPropsType.SamePop) || (curSelectItemUI.popPropsType == PopPropsType.SamePop && (curTouchItemUI.popPropsType == PopPropsType.VerticalPop || curTouchItemUI.popPropsType == PopPropsType.HorizontalPop)))
                {
                    // The paired item is the Deful item under the selected cell, or under the
                    // touched cell when the selected one has none.
                    Lattice sameDefulLattice = curSelectDefulItemUI == null ? curTouchLattice : curSelectLattice;
                    UI_ItemUI sameDefulItemUI = curSelectDefulItemUI == null ? curTouchDefulItemUI : curSelectDefulItemUI;
                    List<Lattice> thisSameLattice = new List<Lattice>();
                    List<Vector3> thisVectors = new List<Vector3>();
                    // Matching cells are collected; every other cell is dimmed to 0.4 alpha until
                    // ClearHighlightLattice restores it.
                    for (int y = 0; y < latticeMatrix.yCount; y++)
                    {
                        for (int x = 0; x < latticeMatrix.xCount; x++)
                        {
                            Lattice thisGetLattice = latticeMatrix.GetLattice(x, y);
                            if (!thisSameLattice.Contains(thisGetLattice) && IsSameDefulItemLattice(sameDefulLattice, thisGetLattice))
                            {
                                thisSameLattice.Add(thisGetLattice);
                                thisVectors.Add(itemRoot.transform.TransformPoint(GetLatticeLocalPosition(thisGetLattice)));
                            }
                            else
                            {
                                SetLatticeAlpha(thisGetLattice, 0.4f);
                            }
                        }
                    }
                    // The SamePop's own cell is taken out of the list; it pops at the end with the
                    // other swapped cell.
                    if (curSelectItemUI.popPropsType == PopPropsType.SamePop)
                    {
                        thisSameLattice.Remove(curSelectLattice);
                    }
                    else
                    {
                        thisSameLattice.Remove(curTouchLattice);
                    }
                    // Particles fly from the touched cell to each matching cell, and the 1-second
                    // wait lets them arrive before props appear.
                    FllowParticles.inter.Spawn(itemRoot.transform.TransformPoint(GetLatticeLocalPosition(curTouchLattice)), thisVectors);
                    yield return new WaitForSeconds(1.0f);
                    int no = 0;
                    // Both swapped props, like the new ones below, get isPropsCanPop false.
                    // LatticePop stops at such a layer for Bomb, HorizontalPop and VerticalPop
                    // pops, so sweeps set off in this sequence do not fire these props early. They
                    // fire through the DefulPop calls below.
                    curTouchItemUI.isPropsCanPop = curSelectItemUI.isPropsCanPop = false;
                    for (int i = 0; i < thisSameLattice.Count; i++)
                    {
                        Lattice thisGetLattice = thisSameLattice[i];
                        if (thisGetLattice != curSelectLattice && thisGetLattice != curTouchLattice)
                        {
                            // no flips 1, 0, 1, …: the first new prop is vertical, the second
                            // horizontal, and so on.
                            no = no == 0 ? 1 : 0;
                            PopPropsType newPopPropsType = no == 0 ? PopPropsType.HorizontalPop : PopPropsType.VerticalPop;
                            Lattice.LatticeLayer newLayer = GetLatticeLayer(itemManger.GetItem(newPopPropsType));
                            newLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(thisGetLattice.x, thisGetLattice.y);
                            UI_ItemUI thisNewItemUI = newLayer.layerObject.GetComponent<UI_ItemUI>();
                            thisNewItemUI.isPropsCanPop = false;
                            thisGetLattice.AddDefulLayer(newLayer);
                            // OnClick status plays on every layer in the cell, including the prop
                            // just added.
                            SetLatticeItemStatus(thisGetLattice, ItemGaingType.OnClick);
                        }
                    }
                    // A 0.5-second pause lets the new props appear before the chain starts.
                    yield return new WaitForSeconds(0.5f);
                    for (int i = 0; i < thisSameLattice.Count; i++)
                    {
                        yield return StartCoroutine(LatticePop(thisSameLattice[i], true, sameDefulItemUI.item, GamePopType.DefulPop));
                        yield return new WaitForSeconds(0.15f);
                    }
                    // The two swapped cells pop last, after every converted cell.
                    yield return StartCoroutine(LatticePop(curSelectLattice, true, null, GamePopType.DefulPop));
                    yield return StartCoroutine(LatticePop(curTouchLattice, true, null, GamePopType.DefulPop));
                    havePopPropsCompose = true;
                    ClearHighlightLattice();

                }
                //Process Bomb&Same
                if ((curSelectItemUI.popPropsType == PopPropsType.Bomb && curTouchItemUI.popPropsType == PopPropsType.SamePop) || (curSelectItemUI.popPropsType == PopPropsType.SamePop && curTouchItemUI.popPropsType == PopPropsType.Bomb))
                {
                    List<Lattice> toPopLatticeList = new List<Lattice>();
                    UI_ItemUI sameDefulItemUI = curSelectDefulItemUI == null ? curTouchDefulItemUI : curSelectDefulItemUI;
                    for(int y = 0; y < latticeMatrix.yCount; y ++)
                    {
                        for (int x = 0; x < latticeMatrix.xCount; x++)
                        {
                            // The roll is per cell, so on average half the board is hit and the
                            // exact count differs each time.
                            if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
                            {
                                Lattice thisGetLattice = latticeMatrix.GetLattice(x, y);
                                if (!Lattice.IsNull(thisGetLattice) && thisGetLattice != curSelectLattice && thisGetLattice != curTouchLattice)
                                {
                                    toPopLatticeList.Add(thisGetLattice);
                                    SetLatticeItemStatus(thisGetLattice, ItemGaingType.OnHighlight);
                                    Vector3 startPosition = itemRoot.transform.TransformPoint(GetLatticeLocalPosition(curTouchLattice));
                                    Vector3 endPosition = itemRoot.transform.TransformPoint(GetLatticeLocalPosition(thisGetLattice));
                                    Effect_LineEffect.inter.DrawLine(startPosition, endPosition);
                                    havePopPropsCompose = true;
                                    AudionManger.inter.Play(gameSoundSetting.lineEffectSound);
                                    // Pops are started without waiting; the 0.15-second yield is
                                    // the only pacing.
                                    StartCoroutine(LatticePop(thisGetLattice, true, sameDefulItemUI.item, GamePopType.DefulPop));
                                    yield return new WaitForSeconds(0.15f);
                                }
                            }
                        }
                    }
                    // Unlike the other branches, this one does not set havePopPropsCompose for the
                    // final pops; it is already true if any cell was chosen.
                    yield return StartCoroutine(LatticePop(curSelectLattice, true, null, GamePopType.DefulPop));
                    yield return StartCoroutine(LatticePop(curTouchLattice, true, null, GamePopType.DefulPop));
                }

                //Process Same&Same
                if (curSelectItemUI.popPropsType == PopPropsType.SamePop && curTouchItemUI.popPropsType == PopPropsType.SamePop)
                {
                    List<Lattice> sameToPopLattice = new List<Lattice>();
                    List<Vector3> targetPos = new List<Vector3>();
                    Vector3 spawnPosition = itemRoot.transform.TransformPoint(GetLatticeLocalPosition(curTouchLattice));
                    // Collects every cell with a Deful layer and its world position for the
                    // particle targets.
                    for (int y = 0; y < latticeMatrix.yCount; y++)
                    {
                        for (int x = 0; x < latticeMatrix.xCount; x++)
                        {
                            Lattice thisGetLattice = latticeMatrix.GetLattice(x, y);
                            if (!Lattice.IsNull(thisGetLattice))
                            {
                                Lattice.LatticeLayer thisDefulLayer = GetDefulItemUILayerFromLattice(thisGetLattice);
                                if (thisDefulLayer != null)
                                {
                                    sameToPopLattice.Add(thisGetLattice);
                                    targetPos.Add(itemRoot.transform.TransformPoint(GetLatticeLocalPosition(thisGetLattice)));
                                }
                            }
                        }
                    }
                    FllowParticles.inter.Spawn(spawnPosition, targetPos);
                    yield return new WaitForSeconds(1.0f);
                    for (int i = 0; i < sameToPopLattice.Count; i++)
                    {
                        SetLatticeItemStatus(sameToPopLattice[i], ItemGaingType.OnSelect);
                    }
                    yield return new WaitForSeconds(0.5f);
                    // Each cell is awaited in turn, except the two swapped ones, which pop last.
                    for (int i = 0; i < sameToPopLattice.Count; i++)
                    {
                        Lattice thisGetLattice = sameToPopLattice[i];
                        if (!Lattice.IsNull (thisGetLattice) && thisGetLattice != curSelectLattice && thisGetLattice != curTouchLattice)
                        {
                            yield return StartCoroutine(LatticePop(thisGetLattice, true, null, GamePopType.DefulPop));
                        }
                    }
                    // Score = item score × cells collected, e.g. 50 × 60 = 3000.
                    onGameScoreChange(curTouchItemUI.item.score * sameToPopLattice.Count);
                    onShowGameScoreHUD(curTouchItemUI.item.score * sameToPopLattice.Count, GetLatticeLocalPosition(curTouchLattice));
                    yield return StartCoroutine(LatticePop(curSelectLattice, true, null, GamePopType.DefulPop));
                    yield return StartCoroutine(LatticePop(curTouchLattice, true, null, GamePopType.DefulPop));
                    havePopPropsCompose = true;
                }
            }
        }
        
        

        // Any combo: let items settle, charge one step, clear the swap and go on to DropItem. No
        // combo means the swap is a normal move handled by ComputingCompose.
        if (havePopPropsCompose)
        {
            yield return new WaitForSeconds(0.3f);
            SetAllItemPosition(GameStatus.DropItem);
            // Only one step per swap, however many pops the combo set off.
            onGameStepChange(-1);
            curSelectLattice = null;
            curTouchLattice = null;
            
        }
        else
        {
            // ComputingCompose sees both swap cells still set and reverts the swap if no match
            // forms.
            SetGameStatus(GameStatus.ComputingCompose);
        }

        // Cleared last, after the status has already moved on, so Update cannot start this
        // coroutine twice.
        isDoComputingPopPropsSwitch = false;
    }
    /// <summary>
    /// Same one-start guard pattern.
    /// </summary>
    void PopCompose()
    {
        if (!isDoPopCompose)
        {
            isDoPopCompose = true;
            StartCoroutine(DoPopCompose());
        }
    }

    /// <summary>
    /// Plays the group animations, waits as long as they need, then starts the pops. The second
    /// step runs as its own coroutine.
    /// </summary>
    IEnumerator DoPopCompose()
    {
        // Returns 0 when only DefulPop groups exist and 0.3 seconds when any Composite or Spawn
        // group is present.
        float waitTime = PopCompose_PlayComposeAnimation();
        yield return new WaitForSeconds(waitTime);
        // Started without waiting; this coroutine ends here.
        StartCoroutine(PopCompose_ToDeath());
    }

    /// <summary>
    /// Scores every group at compose score × comboCount and plays OnClick on cells of Composite and
    /// Spawn groups. Example: score 60 in the second wave gives 120. It returns the wait needed
    /// before the pops.
    /// </summary>
    float PopCompose_PlayComposeAnimation()
    {
        float count = 0;
        for (int i = 0; i < popLatticeLists.Count; i++)
        {
            PopLatticeList thisLatticeList = popLatticeLists[i];
            // comboCount is at least 1 here, since ComputingCompose raised it before setting
            // PopCompose.
            onGameScoreChange(thisLatticeList.popCompose.score * comboCount);
            switch (thisLatticeList.popCompose.composeType)
            {
                case POPComposeSetting.POPComposeType.DefulPop:
                    break;
                case POPComposeSetting.POPComposeType.Composite:
                    for (int k = 0; k < thisLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisLatticeList.GetLattice(k);
                        SetLatticeItemStatus(thisLattice, ItemGaingType.OnClick);
                    }
                    // A fixed value, not a sum, so many groups still wait only 0.3 seconds.
                    count = 0.3f;
                    break;
                case POPComposeSetting.POPComposeType.Spawn:
                    for (int k = 0; k < thisLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisLatticeList.GetLattice(k);
                        SetLatticeItemStatus(thisLattice, ItemGaingType.OnClick);
                    }
                    count = 0.3f;
                    break;
            }
        }
        return count;
    }

    /// <summary>
    /// Pops every group according to its compose type, then clears the groups and moves on to
    /// DropItem. In each group one cell is chosen to carry death special events, so each group
    /// fires its events once.
    /// </summary>
    IEnumerator PopCompose_ToDeath()
    {
        for (int i = 0; i < popLatticeLists.Count; i ++)
        {
            PopLatticeList thisPopLatticeList = popLatticeLists[i];
            // DefulPop only removes; Composite and Spawn also leave a new item in the chosen cell.
            switch (thisPopLatticeList.popCompose.composeType)
            {
                case POPComposeSetting.POPComposeType.DefulPop:
                    // Prefers the first cell flagged isDroping, meaning it moved during the swap
                    // or a drop, so the result appears where the player acted. With none flagged,
                    // a random cell is used.
                    Lattice specialEventLattice = null;
                    for (int k = 0; k < thisPopLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisPopLatticeList.GetLattice(k);
                        if (thisLattice.isDroping && specialEventLattice == null)
                        {
                            specialEventLattice = thisLattice;
                        }
                    }
                    // Only reached when no cell in the group moved.
                    if (specialEventLattice == null)
                    {
                        specialEventLattice = thisPopLatticeList.GetLattice(UnityEngine.Random.Range(0, thisPopLatticeList.latticeCount));
                    }
                    for (int k = 0; k < thisPopLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisPopLatticeList.GetLattice(k);
                        bool isDoSpecialEvent = thisLattice == specialEventLattice;
                        // Cells with props are awaited so their effects finish in order; plain
                        // cells are started together.
                        if (GetPropsLayerFromLattice (thisLattice) != null)
                        {
                            yield return StartCoroutine(LatticePop(thisLattice, true, thisPopLatticeList.popItem, GamePopType.DefulPop, true, 0, k, isDoSpecialEvent));
                        }
                        else
                        {
                            // Runs concurrently. k is passed as the death number and the
                            // special-event flag is true only for the chosen cell.
                            StartCoroutine(LatticePop(thisLattice, true, thisPopLatticeList.popItem, GamePopType.DefulPop, true, 0, k, isDoSpecialEvent));
                        }
                    }


                    // The HUD value is placed halfway between the first and last cell of the
                    // group.
                    Lattice startLattice = thisPopLatticeList.GetLattice(0);
                    Lattice endLattice = thisPopLatticeList.GetLattice(thisPopLatticeList.latticeCount - 1);
                    Vector3 centerPos = (GetLatticeLocalPosition(endLattice) - GetLatticeLocalPosition(startLattice))  * 0.5f;
                    centerPos += GetLatticeLocalPosition(startLattice);
                    onShowGameScoreHUD(thisPopLatticeList.popCompose.score * comboCount, centerPos);
                    break;
                // Composite: the chosen cell must hold a Deful layer. After the pops, if it is no
                // longer full, it receives the popped item back with the compose item (such as a
                // prop) stacked on top.
                case POPComposeSetting.POPComposeType.Composite:
                    Lattice dropingLattice = null;
                    for (int k = 0; k < thisPopLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisPopLatticeList.GetLattice(k);
                        if (thisLattice.isDroping && dropingLattice == null)
                        {
                            dropingLattice = thisLattice;
                        }
                    }
                    // With no moved cell, a random one is tried. If it lacks a Deful layer, the
                    // loop below picks the last cell in the list that has one.
                    if (dropingLattice == null)
                    {
                        Lattice ranLattice = thisPopLatticeList.GetLattice(UnityEngine.Random.Range(0, thisPopLatticeList.latticeCount));
                        if (GetDefulItemUILayerFromLattice(ranLattice) != null)
                        {
                            dropingLattice = ranLattice;
                        }
                        else
                        {
                            // Keeps overwriting, so the last qualifying cell wins.
                            for(int ranC = 0; ranC < thisPopLatticeList.latticeCount; ranC ++)
                            {
                                if (GetDefulItemUILayerFromLattice(thisPopLatticeList.GetLattice(ranC)) != null)
                                {
                                    dropingLattice = thisPopLatticeList.GetLattice(ranC);
                                }
                            }
                        }

                    }
                    // Pushes nearby items away from the chosen cell, then pauses 0.2 seconds
                    // before the pops start.
                    AddForceToLattice(dropingLattice);
                    yield return new WaitForSeconds(0.2f);
                    for (int k = 0; k < thisPopLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisPopLatticeList.GetLattice(k);
                        bool isDoSpecialEvent = thisLattice == dropingLattice;
                        if (GetPropsLayerFromLattice(thisLattice) != null)
                        {
                            yield return StartCoroutine(LatticePop(thisLattice, true, thisPopLatticeList.popItem, GamePopType.DefulPop, true, 0, k, isDoSpecialEvent));
                        }
                        else
                        {
                            StartCoroutine(LatticePop(thisLattice, true, thisPopLatticeList.popItem, GamePopType.DefulPop, true, 0, k, isDoSpecialEvent));
                        }
                    }
                    // If no cell qualified, the group pops without producing a compose item.
                    if (dropingLattice != null)
                    {
                        // The new items go in only if the pops actually emptied the chosen cell.
                        if (!IsFullLattice(dropingLattice))
                        {
                            Vector3 newItemPos = GetLatticeLocalPosition(dropingLattice.x, dropingLattice.y);
                            // The popped item itself goes back in first, below the compose item.
                            Lattice.LatticeLayer newDefulLayer = GetLatticeLayer(thisPopLatticeList.popItem);
                            dropingLattice.AddDefulLayer(newDefulLayer);
                            newDefulLayer.layerObject.transform.localPosition = newItemPos;
                            Lattice.LatticeLayer newLayer = GetLatticeLayer(thisPopLatticeList.popCompose.composeItem);
                            dropingLattice.AddDefulLayer(newLayer);
                            newLayer.layerObject.transform.localPosition = newItemPos;
                            // Bombs are drawn at 160×160 instead of their default size.
                            if (thisPopLatticeList.popCompose.composeItem.popPropsType == PopPropsType.Bomb)
                            {
                                newLayer.layerObject.GetComponent<UI_ItemUI>().SetTextureSize(160, 160);
                            }
                        }
                        onShowGameScoreHUD(thisPopLatticeList.popCompose.score, GetLatticeLocalPosition(dropingLattice));
                        
                    }
                    break;
                // Spawn: like Composite, but only the compose item is added, and the chosen cell
                // may come from a random pick even without a Deful layer.
                case POPComposeSetting.POPComposeType.Spawn:
                    Lattice spawnDropingLattice = null;
                    for (int k = 0; k < thisPopLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisPopLatticeList.GetLattice(k);
                        if (thisLattice.isDroping && spawnDropingLattice == null)
                        {
                            spawnDropingLattice = thisLattice;
                        }
                    }
                    if (spawnDropingLattice == null)
                    {
                        spawnDropingLattice = thisPopLatticeList.GetLattice(UnityEngine.Random.Range(0, thisPopLatticeList.latticeCount));
                    }
                    AddForceToLattice(spawnDropingLattice);
                    yield return new WaitForSeconds(0.2f);
                    for (int k = 0; k < thisPopLatticeList.latticeCount; k++)
                    {
                        Lattice thisLattice = thisPopLatticeList.GetLattice(k);
                        bool isDoSpecialEvent = thisLattice == spawnDropingLattice;
                        if (GetPropsLayerFromLattice(thisLattice) != null)
                        {
                            yield return StartCoroutine(LatticePop(thisLattice, true, thisPopLatticeList.popItem, GamePopType.DefulPop, true, 0, k, isDoSpecialEvent));
                        }
                        else
                        {
                            StartCoroutine(LatticePop(thisLattice, true, thisPopLatticeList.popItem, GamePopType.DefulPop, true, 0, k, isDoSpecialEvent));
                        }
                    }
                    if (spawnDropingLattice != null)
                    {
                        if (!IsFullLattice(spawnDropingLattice))
                        {
                            // Added only if the cell is no longer full after the pops.
                            Lattice.LatticeLayer newLayer = GetLatticeLayer(thisPopLatticeList.popCompose.composeItem);
                            spawnDropingLattice.AddDefulLayer(newLayer);
                            // Placed directly at x*itemSize, y*itemSize, the same point
                            // GetLatticeLocalPosition returns.
                            newLayer.layerObject.transform.localPosition = new Vector3(spawnDropingLattice.x * itemSize, spawnDropingLattice.y * itemSize);
                        }
                        onShowGameScoreHUD(thisPopLatticeList.popCompose.score, GetLatticeLocalPosition(spawnDropingLattice));
                    }
                    break;
            }
        }
        // Releases the claimed cells, so the next match check starts clean.
        ClearPopCompose();
        yield return new WaitForSeconds(0.1f);
        // Stops every coroutine this component is running, which cuts short the unawaited pops
        // started above. The lines after it contain no yield, so they finish in this same frame.
        StopAllCoroutines();
        ClearAllDroping();
        // Every match wave is followed by a drop pass, which leads back through SpecialTrigger to
        // the next match check.
        SetGameStatus(GameStatus.DropItem);
        isDoPopCompose = false;
    }
    
    /// <summary>
    /// Same one-start guard pattern.
    /// </summary>
    void PopLineLattice()
    {
        if (!isDoPopLineLattice)
        {
            isDoPopLineLattice = true;
            StartCoroutine(DoPopLineLattice());
        }
    }

    /// <summary>
    /// Resolves a traced line. An award setting for this length may first place its spawn item on a
    /// random plain cell away from the line. Then the line's cells pop in order, n² × 100 points
    /// are scored, one step is charged and play continues with DropItem.
    /// </summary>
    IEnumerator DoPopLineLattice()
    {
        if (linePopSetting != null)
        {
            LinePopSetting.LineSettingInfo thisSetting = null;
            for (int i = linePopSetting.settingCount - 1; i >= 0; i--)
            {
                LinePopSetting.LineSettingInfo get_Setting = linePopSetting.GetSettingInfo(i);
                // This picks the highest-index award setting whose index does not exceed the line
                // length minus one. A 5-piece line uses the largest awarding entry at index 4 or below.
                if (lineLattices.Count - 1 >= i && get_Setting.haveAward)
                {
                    thisSetting = get_Setting;
                    break;
                }
            }


            // The award is skipped when no setting qualifies.
            if (thisSetting != null)
            {
                Lattice addLattice = null;
                List<Lattice> addLattices = new List<Lattice>();
                // Candidates are cells with exactly one layer, that layer being Deful, and not on
                // the line.
                for (int addX = 0; addX < latticeMatrix.xCount; addX++)
                {
                    for (int addY = 0; addY < latticeMatrix.yCount; addY++)
                    {
                        Lattice thisLattice = latticeMatrix.GetLattice(addX, addY);
                        if (thisLattice.defulLayerCount == 1 && GetDefulItemUILayerFromLattice(thisLattice) != null && !lineLattices.Contains(thisLattice))
                        {
                            addLattices.Add(thisLattice);
                        }
                    }
                }
                // The award cell is picked uniformly from those candidates.
                addLattice = addLattices[UnityEngine.Random.Range(0, addLattices.Count)];
                switch (thisSetting.settingType)
                {
                    case LinePopSetting.SettingType.DefulPop:
                        break;
                    case LinePopSetting.SettingType.Composite:
                        if (addLattice != null)
                        {
                            Lattice.LatticeLayer newLayer = GetLatticeLayer(thisSetting.spawnItem);
                            addLattice.AddDefulLayer(newLayer);
                            newLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(addLattice);
                            newLayer.layerObject.GetComponent<UI_ItemUI>().Spawn();
                            AddForceToLattice(addLattice);
                        }
                        break;
                    // Spawn pops the plain item first and then puts the award item in the cell;
                    // Composite stacks it on top without popping.
                    case LinePopSetting.SettingType.Spawn:
                        if (addLattice != null)
                        {
                            // Started without waiting; the award layer is added in the same frame.
                            StartCoroutine(LatticePop(addLattice, true, null, GamePopType.DefulPop));
                            Lattice.LatticeLayer newLayer = GetLatticeLayer(thisSetting.spawnItem);
                            addLattice.AddDefulLayer(newLayer);
                            newLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(addLattice);
                            newLayer.layerObject.GetComponent<UI_ItemUI>().Spawn();
                            AddForceToLattice(addLattice);
                        }
                        break;
                }
                yield return new WaitForSeconds(0.3f);
            }
        }

        // The line is copied and the shared list cleared before the pops, so input seen during the
        // yields starts from an empty line.
        List<Lattice> thisLineLattice = new List<Lattice>();
        thisLineLattice.AddRange(lineLattices);
        lineLattices.Clear();
        // Carries the last Deful item seen along the line. A cell with no Deful layer, such as a
        // line prop, pops with the item of the cell before it, which its SamePop or sweep logic
        // uses as sameItem.
        Item linePopItem = null;
        for (int i = 0; i < thisLineLattice.Count; i ++)
        {
            Lattice thisLattice = thisLineLattice[i];
            Lattice.LatticeLayer thisDefulLayer = GetDefulItemUILayerFromLattice(thisLattice);
            if (thisDefulLayer != null)
            {
                linePopItem = thisDefulLayer.layerObject.GetComponent<UI_ItemUI>().item;
            }
            // Each cell is awaited with 0.03 seconds between, so the pops ripple along the line in
            // trace order.
            yield return StartCoroutine(LatticePop(thisLattice, true, linePopItem, GamePopType.DefulPop));
            yield return new WaitForSeconds(0.03f);
        }
        yield return new WaitForSeconds(0.4f);
        // Stops every coroutine on this component, including side pops still running; the rest of
        // this method has no yield and runs to the end.
        StopAllCoroutines();
        // Length 3 gives 900 points and length 5 gives 2500, so longer lines gain more per cell.
        onGameScoreChange(thisLineLattice.Count * thisLineLattice.Count * 100);
        onGameStepChange(-1);
        ClearAllDroping();
        SetGameStatus(GameStatus.DropItem);
        isDoPopLineLattice = false;
    }
    
    void DropItem()
    {
        if (!isDoDropItem)
        {
            isDoDropItem = true;
            StartCoroutine(DoDropItem());
        }
    }

    /// <summary>
    /// First pops items whose removal condition (isHightNullToDeath) is met. Then it sweeps gravity
    /// over the board, bottom row first, until one sweep changes nothing. Items fall into gaps,
    /// spawn cells create items above the board, DropUpLatticeItem cells pull from above and
    /// blocked items slide diagonally. Finally everything settles and play moves on to
    /// SpecialTrigger.
    /// </summary>
    IEnumerator DoDropItem()
    {
        // Clears isDroping, so only cells that move in this pass carry the flag into the next
        // match check.
        ClearAllDroping();
        for (int x = 0; x < latticeMatrix.xCount; x ++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                // Finds the lowest layer whose item has isHightNullToDeath set.
                Lattice.LatticeLayer thisLastLayer = GetHaveHightNullToDeathLayer(thisLattice);
                if (thisLastLayer != null)
                {
                    bool isCanPop = true;
                    UI_ItemUI thisItemUI = thisLastLayer.layerObject.GetComponent<UI_ItemUI>();
                    if (thisItemUI != null)
                    {
                        // The item's whole footprint (width × high cells from here) must be free
                        // of its upperNullItem; any cell holding it cancels the pop.
                        for (int sX = 0; sX < thisLastLayer.itemSpawnInfo.width; sX++)
                        {
                            for (int sY = 0; sY < thisLastLayer.itemSpawnInfo.high; sY++)
                            {
                                Lattice thisOtherLattice = latticeMatrix.GetLattice(x + sX, y + sY);
                                // Searches each footprint cell's whole stack, not just its top.
                                if (IsHaveItemInThisLattice (thisOtherLattice, thisItemUI.item.specificPopType.upperNullItem))
                                {
                                    isCanPop = false;
                                    break;
                                }
                                Debug.Log("Point:(" + x + "," + y + ")  Lattice:(" + (x + sX) + "," + (y + sY) + ")");
                            }
                            if (!isCanPop)
                            {
                                break;
                            }
                        }
                        if (isCanPop)
                        {
                            // The pop type is the one such items answer to, as LatticePop requires
                            // for isHightNullToDeath items.
                            yield return StartCoroutine(LatticePop(thisLattice, false, null, GamePopType.UpperLayerNullToPop));
                        }
                    }
                }
            }
        }
        // One full sweep per iteration; the loop ends on the first sweep where have stays false.
        while (true)
        {
            // dropCount[x] is how many empty cells lie below the current row in column x, within
            // the current stretch of existing cells.
            int[] dropCount = new int[latticeMatrix.xCount];
            bool have = false;
            // y rises upward, since positions are y*itemSize and spawns start above
            // yCount*itemSize. Sweeping from y=0 fills the bottom first.
            for (int y = 0; y < latticeMatrix.yCount; y ++)
            {
                for (int x = 0; x < latticeMatrix.xCount; x ++)
                {
                    Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                    if (!Lattice.IsNull(thisLattice))
                    {
                        bool thisLatticeIsFull = IsFullLattice(thisLattice);
                        // An empty cell adds one more gap below whatever comes next in the column.
                        if (!thisLatticeIsFull)
                        {
                            dropCount[x]++;
                        }
                        else
                        {
                            // A full cell falls by the gap count. Example: rows 0 and 1 empty and
                            // row 2 full gives dropCount 2, so row 2 drops to row 0; row 3 then
                            // drops to row 1.
                            if (DropLatticeToLattice(thisLattice, latticeMatrix.GetLattice(x, y - dropCount[x])))
                            {
                                have = true;
                            }
                            else
                            {
                                // A cell that cannot fall, such as one with a fixed top layer,
                                // blocks the gaps below it, so the count starts over above it.
                                dropCount[x] = 0;
                            }
                        }
                        // Spawn cells that are still not full after the drop refill according to
                        // their spawn type.
                        if (thisLattice.isSpawn && !IsFullLattice(thisLattice))
                        {
                            switch (thisLattice.latticeSpawnItemType)
                            {
                                // DropSpawn creates one new item per counted gap and fills cells
                                // from the spawn cell downward.
                                case LatticeSpawnItemType.DropSpawn:
                                    if (dropCount[x] > 0)
                                    {
                                        have = true;
                                    }
                                    // spawnC counts down to 0; the cell at y - spawnC gets an item
                                    // starting higher the further down it must travel.
                                    for (int spawnC = dropCount[x] - 1; spawnC >= 0; spawnC--)
                                    {
                                        Lattice addLattice = latticeMatrix.GetLattice(x, y - spawnC);
                                        if (!Lattice.IsNull(addLattice))
                                        {
                                            Lattice.LatticeLayer spawnLayer = GetLatticeLayerInGameLevel();
                                            addLattice.AddDefulLayer(spawnLayer);
                                            Vector3 targetPosition = GetLatticeLocalPosition(x, y - spawnC);
                                            // Start height = board top + 2 × itemSize × (dropCount
                                            // - spawnC). Example with 9 rows and dropCount 2: the
                                            // cell at y-1 starts at 1408 and the cell at y at
                                            // 1664, so new items keep their order as they fall.
                                            Vector3 spawnObjectPosition = new Vector3(targetPosition.x, (latticeMatrix.yCount * itemSize) + itemSize * (dropCount[x] - spawnC) + (dropCount[x] - spawnC) * itemSize);
                                            spawnLayer.layerObject.transform.localPosition = spawnObjectPosition;
                                            UI_ItemUI thisItemUI = spawnLayer.layerObject.GetComponent<UI_ItemUI>();
                                            thisItemUI.SetPosition(spawnObjectPosition);
                                            // SetPosition places the item at the start height and
                                            // SetPos gives the cell position as its target.
                                            thisItemUI.SetPos(targetPosition.x, targetPosition.y);
                                        }
                                    }
                                    // The gaps are now filled, so the count starts over for the
                                    // rows above.
                                    dropCount[x] = 0;
                                    break;
                                // Pulls the stack of the nearest existing cell above into this
                                // one.
                                case LatticeSpawnItemType.DropUpLatticeItem:
                                    Lattice upFirstLattice = GetLatticeUpFirstNotNullLattice(thisLattice);
                                    if (!Lattice.IsNull(upFirstLattice) && DropLatticeToLattice(upFirstLattice, thisLattice))
                                    {
                                        have = true;
                                    }
                                    break;
                            }
                        }
                        // A full cell slides diagonally down only when the cell above it cannot
                        // itself slide. This makes each column try straight falls before sideways
                        // moves.
                        Lattice thisUpLattice = latticeMatrix.GetLattice(x, y, LatticeMatrixDirection.Up);
                        if (!CanTiltDrop(thisUpLattice) && !Lattice.IsNull(thisLattice) && thisLatticeIsFull)
                        {
                            int targetXPos = 0;
                            if (TiltDropLattice(x, y, out targetXPos))
                            {
                                // The source column gains a gap and the target column loses one,
                                // keeping later falls in both columns consistent.
                                dropCount[x] += 1;
                                if (dropCount[targetXPos] > 0)
                                {
                                    dropCount[targetXPos] -= 1;
                                }
                                have = true;
                            }
                        }
                    }
                    else
                    {
                        // A missing cell breaks the column; gaps below it cannot be filled from
                        // above it.
                        dropCount[x] = 0;
                    }
                }
            }
            // Nothing moved in a full sweep, so the board is stable: items settle and play goes on
            // to SpecialTrigger.
            if (!have)
            {
                SetAllItemPosition(GameStatus.SpecialTrigger);
                break;
            }
        }
        isDoDropItem = false;
    }

    /// <summary>
    /// Moves the top run of droppable layers from one cell to another, keeping their order, and
    /// marks both cells isDroping. Returns false for a missing cell, an empty source or identical
    /// cells. It also returns false when nothing moved, or when the target was already full.
    /// </summary>
    bool DropLatticeToLattice(Lattice thisLattice, Lattice targetLattice)
    {
        if (Lattice.IsNull(thisLattice) || Lattice.IsNull(targetLattice))
        {
            return false;
        }
        bool have = false;
        if (thisLattice.defulLayerCount <= 0)
        {
            return false;
        }
        if (thisLattice == targetLattice)
        {
            return false;
        }
        List<Lattice.LatticeLayer> getLayers = new List<Lattice.LatticeLayer>();
        // Walks down from the top and stops at the first non-droppable layer, so fixed layers and
        // whatever lies under them stay put.
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
        {
            Lattice.LatticeLayer getLayer = thisLattice.GetDefulLayer(i);
            UI_ItemUI thisItemUI = getLayer.layerObject.GetComponent<UI_ItemUI>();
            if (thisItemUI.isDrop)
            {
                thisLattice.RemoveDefulLayer(getLayer);
                // Insert(0) reverses the top-down walk, so the list ends up bottom-first, the
                // order AddDefulLayer needs.
                getLayers.Insert(0, getLayer);
                Vector3 thisLatticePos = GetLatticeLocalPosition(targetLattice.x, targetLattice.y);
                thisItemUI.SetPos(thisLatticePos.x, thisLatticePos.y, false);
            }
            else
            {
                break;
            }
        }
        // The lifted layers are added to the target only if it is not full.
        if (!IsFullLattice(targetLattice) && getLayers.Count > 0)
        {
            for (int i = 0; i < getLayers.Count; i ++)
            {
                targetLattice.AddDefulLayer(getLayers[i]);
            }
            have = true;
        }
        if (have)
        {
            // Marks both cells as moved; PopCompose_ToDeath uses the flag to choose where compose
            // results appear.
            thisLattice.isDroping = targetLattice.isDroping = true;
        }
        return have;
    }

    /// <summary>
    /// Returns false for a missing cell and otherwise checks by coordinates.
    /// </summary>
    bool CanTiltDrop(Lattice thisLattice)
    {
        if (Lattice.IsNull (thisLattice))
        {
            return false;
        }
        return CanTiltDrop(thisLattice.x, thisLattice.y);
    }

    /// <summary>
    /// A cell can slide diagonally when all of these hold: its target below-left or below-right
    /// exists and is not full; the target column is not going to be refilled from above; the cell
    /// is full with a droppable top layer.
    /// </summary>
    bool CanTiltDrop(int x, int y)
    {
        Lattice getLattice = latticeMatrix.GetLattice(x, y);
        Lattice targetLattice = GetTiltTargetLattice(x, y);
        if (!Lattice.IsNull (targetLattice) && !Lattice.IsNull (getLattice))
        {
            bool isFull = IsFullLattice(targetLattice);
            // Checks the target column from the row below upward. If a falling item or a DropSpawn
            // cell will fill it, a sideways slide is not needed.
            bool isInSpawn = InSpawnLatticeRange(targetLattice.x, y - 1);
            // GetLastDefulLayer is read only after IsFullLattice passed, so the cell has at least
            // one layer.
            if (!isFull && !isInSpawn && IsFullLattice(getLattice) && getLattice.GetLastDefulLayer().layerObject.GetComponent<UI_ItemUI>().isDrop)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Picks the diagonal-below target. Columns right of the middle try right first and the others
    /// try left. The other side is used when the first choice is missing or full. The result may
    /// still be missing or full; CanTiltDrop checks that.
    /// </summary>
    Lattice GetTiltTargetLattice(int x, int y)
    {
        Lattice targetLattice = null;
        // Example with 9 columns: x=5 gives 5/9 ≈ 0.56, so it tries +1; x=4 gives 0.44, so it
        // tries -1.
        int dir_XPos = x * 1.0f / latticeMatrix.xCount > 0.5f ? 1 : -1;
        targetLattice = latticeMatrix.GetLattice(x + dir_XPos, y - 1);
        if (!Lattice.IsNull(targetLattice))
        {
            // A full first choice falls back to the mirror side.
            if (IsFullLattice(targetLattice))
            {
                dir_XPos = -dir_XPos;
            }
        }
        else
        {
            dir_XPos = -dir_XPos;
        }
        // Recomputed after the possible flip; no further check is made here.
        targetLattice = latticeMatrix.GetLattice(x + dir_XPos, y - 1);
        return targetLattice;
    }

    /// <summary>
    /// Performs the slide if CanTiltDrop allows it and returns the target column so the caller can
    /// adjust that column's gap count.
    /// </summary>
    bool TiltDropLattice(int x, int y, out int targetXPosition)
    {
        targetXPosition = 0;
        Lattice targetLattice = GetTiltTargetLattice(x, y);
        if (CanTiltDrop(x, y))
        {
            if (DropLatticeToLattice(latticeMatrix.GetLattice(x, y), targetLattice))
            {
                targetXPosition = targetLattice.x;
                return true;
            }
            else
            {
                Debug.Log("Drop Error");
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first existing cell straight above in the same column, or null when the column
    /// ends.
    /// </summary>
    Lattice GetLatticeUpFirstNotNullLattice(Lattice thisLattice)
    {
        for (int y = thisLattice.y + 1; y < latticeMatrix.yCount; y ++)
        {
            Lattice checkLattice = latticeMatrix.GetLattice(thisLattice.x, y);
            if (!Lattice.IsNull(checkLattice))
            {
                return checkLattice;
            }
        }
        return null;
    }

    /// <summary>
    /// Same one-start guard pattern.
    /// </summary>
    void SpecialTrigger()
    {
        if (!isDoSpecialTrigger)
        {
            isDoSpecialTrigger = true;
            StartCoroutine(DoSpecialTrigger());
        }
    }

    /// <summary>
    /// Two jobs. DropProps items that reached a collecting cell are taken. Cells whose items carry
    /// isSpecialTrigger are popped with SpecialTriggerPop; PopPropsToPop sets that flag on an
    /// exploded bomb. If either happened, another drop pass runs; otherwise match modes go to the
    /// match check and Line mode to the move check.
    /// </summary>
    IEnumerator DoSpecialTrigger()
    {
        bool haveDropProps = false;
        for (int x = 0; x < latticeMatrix.xCount; x ++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                if (!Lattice.IsNull(thisLattice))
                {
                    // DropProps are only collected on cells marked isGetDropItemLattice;
                    // LatticeLayerToPop refuses them anywhere else.
                    if (thisLattice.isGetDropItemLattice)
                    {
                        // Walks top-down, collecting every DropProps layer in the stack, each
                        // awaited.
                        for (int thisLC = thisLattice.defulLayerCount - 1; thisLC >= 0; thisLC--)
                        {
                            Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(thisLC);
                            if (thisLayer.layerObject != null)
                            {
                                UI_ItemUI thisItemUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
                                if (thisItemUI.item.itemType == ItemType.DropProps)
                                {
                                    yield return StartCoroutine(LatticeLayerToPop(thisLattice, thisLayer, null, GamePopType.DropGet));
                                    haveDropProps = true;
                                }
                            }
                        }
                    }
                    // These cells ignore every other pop type in LatticePop, so this is where they
                    // are resolved.
                    if (IsSpecialTriggerLattice(thisLattice))
                    {
                        Lattice.LatticeLayer thisDefulLattice = GetDefulItemUILayerFromLattice(thisLattice);
                        Item sameItem = null;
                        if (thisDefulLattice != null)
                        {
                            sameItem = thisDefulLattice.layerObject.GetComponent<UI_ItemUI>().item;
                        }
                        // Passes the cell's Deful item, if any, as sameItem for the item's own
                        // effect.
                        yield return StartCoroutine(LatticePop(thisLattice, true, sameItem, GamePopType.SpecialTriggerPop));
                        haveDropProps = true;
                    }
                }
            }
        }
        yield return new WaitForSeconds(0.1f);
        // Anything removed can leave gaps, so the drop pass repeats until a pass ends quiet.
        if (haveDropProps)
        {
            SetGameStatus(GameStatus.DropItem);
        }
        else
        {
            // Line mode has no automatic matches, so after a quiet pass it only checks whether a
            // move exists.
            switch (gameMode)
            {
                case GameMode.PopCompose:
                case GameMode.Match_3:
                    SetAllItemPosition(GameStatus.ComputingCompose);
                    break;
                case GameMode.Line:
                    SetAllItemPosition(GameStatus.WhetherCanGaming);
                    break;
            }
        }
        isDoSpecialTrigger = false;
    }

    /// <summary>
    /// Starts the pop of the topmost DropProps layer in the cell without waiting and reports
    /// whether one was found.
    /// </summary>
    bool GetDropProps(Lattice computingLattice)
    {
        for (int thisLC = computingLattice.defulLayerCount - 1; thisLC >= 0; thisLC--)
        {
            Lattice.LatticeLayer thisLayer = computingLattice.GetDefulLayer(thisLC);
            if (thisLayer.layerObject != null)
            {
                UI_ItemUI thisItemUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
                if (thisItemUI.item.itemType == ItemType.DropProps)
                {
                    StartCoroutine(LatticeLayerToPop(computingLattice, thisLayer, null, GamePopType.DropGet));
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Same one-start guard, though the work below runs synchronously within this frame.
    /// </summary>
    void WhetherCanGaming()
    {
        if (!isDoWhetherCanGaming)
        {
            isDoWhetherCanGaming = true;
            DoWhetherCanGaming();
        }
        
    }

    /// <summary>
    /// Looks for a possible move using the current mode's rule. Finding one enters Gaming and
    /// restarts the hint timer; finding none goes to RearrangeItem.
    /// </summary>
    void DoWhetherCanGaming()
    {
        switch (gameMode)
        {
            case GameMode.PopCompose:
            case GameMode.Match_3:
                WhetherCanGaming_PopCompose();
                break;
            case GameMode.Line:
                WhetherCanGaming_Line();
                break;
        }
        // An empty list counts as no move, which covers the empty fallback list Line mode can
        // return.
        if (whetherPopLattice != null && whetherPopLattice.latticeCount > 0)
        {
            SetGameStatus(GameStatus.Gaming);
            // The 4-second hint counts from here.
            gamingTime = Time.time;
            isPromptedLattice = false;
        }
        else
        {
            // No move found: the board is shuffled.
            SetGameStatus(GameStatus.RearrangeItem);
        }
        isDoWhetherCanGaming = false;
    }

    /// <summary>
    /// Checks whether a pattern window is one swap away from matching. Every pattern cell must hold
    /// a full item, there must be exactly two kinds, and at least one kind must appear exactly
    /// once. Example: A,B,A qualifies; A,A,A and A,B,B,A give null.
    /// </summary>
    ComposeItemCountInfo GetInComposeItemCount(LatticeMatrix matrix, POPComposeSetting.POPCompose compose)
    {
        ComposeItemCountInfo getCountInfo = new ComposeItemCountInfo();
        for (int x = 0; x < compose.xCount; x++)
        {
            for (int y = 0; y < compose.yCount; y++)
            {
                Lattice thisLattice = matrix.GetLattice(x, y);
                Lattice composeLattice = compose.GetLattice(x, y);
                // Cells outside the pattern shape are ignored; only the pattern's own cells count.
                if (!composeLattice.isNull)
                {
                    if (Lattice.IsNull(thisLattice))
                    {
                        return null;
                    }
                    // One empty or non-full cell disqualifies the window.
                    UI_ItemUI getFullItem = GetFirstFullItemFromLattice(thisLattice);
                    if (getFullItem == null)
                    {
                        return null;
                    }
                    else
                    {
                        getCountInfo.AddItem(getFullItem, thisLattice);
                    }
                    // A third kind can never be fixed with one swap.
                    if (getCountInfo.getItemKindCount > 2) 
                    {
                        return null;
                    }
                    // Checked as each cell arrives. Once two kinds exist and neither has a count
                    // of 1, the window fails; A,B,B reaches counts 1,2, which still passes.
                    if (getCountInfo.getItemKindCount > 1)
                    {
                        bool noSingleItem = true;
                        for (int i = 0; i < getCountInfo.getItemKindCount; i ++)
                        {
                            if (getCountInfo.count[i] == 1)
                            {
                                noSingleItem = false;
                            }
                        }
                        if (noSingleItem)
                        {
                            return null;
                        }
                    }
                }
            }
        }
        // Zero kinds or a single kind (already matching) is not a one-swap candidate.
        if (getCountInfo.getItemKindCount <= 0)
        {
            return null;
        }
        else if (getCountInfo.getItemKindCount == 1)
        {
            return null;
        }
        return getCountInfo;
    }

    /// <summary>
    /// For each pattern (highest index first) and anchor, finds a window one swap from matching. It
    /// tries moving the odd cell in each of four directions inside a copy of the window and stops
    /// at the first swap that forms a pop of 3 or more. While scanning, it also remembers the first
    /// prop move as a fallback hint.
    /// </summary>
    void WhetherCanGaming_PopCompose()
    {
        // Starts empty; the first qualifying props cell fills it and later ones are ignored.
        PopLatticeList fallbackPopLatticeList = new PopLatticeList();
        // Same pattern order as ComputingCompose, so the hint follows that priority.
        for (int i = popComposeSetting.POPComposeCount - 1; i >= 0; i --)
        {
            POPComposeSetting.POPCompose compose = popComposeSetting.GetPopCompose(i);

            for (int y = 0; y < latticeMatrix.yCount; y ++)
            {
                for (int x = 0; x < latticeMatrix.xCount; x ++)
                {
                    Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                    LatticeMatrix thisCM = GetComposeMatrix(x, y, compose);

                    // Non-null only when exactly one swap of the odd cell could complete this
                    // window.
                    ComposeItemCountInfo itemCountInfo = GetInComposeItemCount(thisCM, compose);
                    if (itemCountInfo != null)
                    {
                        // The odd cell is the last cell of the kind with count 1. Example A,B,A:
                        // items [A,B] with counts [2,1], so count[0] is not 1 and the B cell is
                        // used.
                        Lattice switchLattice = itemCountInfo.count[0] == 1 ? itemCountInfo.lastInLattice[0] : itemCountInfo.lastInLattice[1];
                        int xPos = 0;
                        int yPos = 0;
                        // Finds the odd cell's coordinates inside the window, so its neighbours
                        // can be placed relative to them.
                        for (int checkX = 0; checkX < thisCM.xCount; checkX ++)
                        {
                            for (int checkY = 0; checkY < thisCM.yCount; checkY ++)
                            {
                                Lattice checkLattice = thisCM.GetLattice(checkX, checkY);
                                if (checkLattice == switchLattice)
                                {
                                    xPos = checkX;
                                    yPos = checkY;
                                }
                            }
                        }
                        // k = 0..3 tries up, down, left and right. Each try works on a fresh
                        // window copy, so earlier tries leave no trace.
                        for (int k = 0; k < 4; k++)
                        {
                            // A fresh copy per direction, since the previous try changed its own
                            // copy.
                            LatticeMatrix toSwitchCM = GetComposeMatrix(x, y, compose);
                            bool isSwitched = false;
                            int swX = x + xPos;
                            int swY = y + yPos;
                            Lattice nowLattice = latticeMatrix.GetLattice(swX, swY);
                            Lattice targetLattice = null;
                            switch (k)
                            {
                                // The neighbour above takes the odd cell's slot; the odd cell
                                // moves into the slot above only if that slot lies inside the
                                // window.
                                case 0:
                                    targetLattice = latticeMatrix.GetLattice(swX, swY, LatticeMatrixDirection.Up);
                                    if (CanSwitchLattice(nowLattice, targetLattice))
                                    {
                                        // Only the copy changes; the real board is untouched.
                                        toSwitchCM.SetLattice(xPos, yPos, targetLattice);
                                        if (yPos + 1 < toSwitchCM.yCount)
                                        {
                                            toSwitchCM.SetLattice(xPos, yPos + 1, nowLattice);
                                        }
                                        isSwitched = true;
                                    }
                                    break;
                                case 1:
                                    targetLattice = latticeMatrix.GetLattice(swX, swY, LatticeMatrixDirection.Down);
                                    if (CanSwitchLattice(nowLattice, targetLattice))
                                    {
                                        toSwitchCM.SetLattice(xPos, yPos, targetLattice);
                                        if (yPos - 1 >= 0)
                                        {
                                            toSwitchCM.SetLattice(xPos, yPos - 1, nowLattice);
                                        }
                                        isSwitched = true;
                                    }
                                    break;
                                case 2:
                                    targetLattice = latticeMatrix.GetLattice(swX, swY, LatticeMatrixDirection.Left);
                                    if (CanSwitchLattice(nowLattice, targetLattice))
                                    {
                                        toSwitchCM.SetLattice(xPos, yPos, targetLattice);
                                        if (xPos - 1 >= 0)
                                        {
                                            toSwitchCM.SetLattice(xPos - 1, yPos, nowLattice);
                                        }
                                        isSwitched = true;
                                    }
                                    break;
                                case 3:
                                    targetLattice = latticeMatrix.GetLattice(swX, swY, LatticeMatrixDirection.Right);
                                    if (CanSwitchLattice(nowLattice, targetLattice))
                                    {
                                        toSwitchCM.SetLattice(xPos, yPos, targetLattice);
                                        if (xPos + 1 < toSwitchCM.xCount)
                                        {
                                            toSwitchCM.SetLattice(xPos + 1, yPos, nowLattice);
                                        }
                                        isSwitched = true;
                                    }
                                    break;
                            }
                            // The changed window must form a real group under the same rules
                            // ComputingCompose uses.
                            if (isSwitched)
                            {
                                PopLatticeList popLatticeList = GetPopLatticeList(toSwitchCM, compose);
                                // The first success of at least 3 cells becomes the hint, and the
                                // search stops immediately.
                                if (popLatticeList != null && popLatticeList.latticeCount >= 3)
                                {
                                    whetherPopLattice = popLatticeList;
                                    return;
                                }
                            }
                        }
                    }
                    // Props fallback: only the first swappable prop cell is used, and only while
                    // no fallback has been found yet.
                    Lattice.LatticeLayer thisPropsLayer = GetPropsLayerFromLattice(thisLattice);
                    if (thisPropsLayer != null && fallbackPopLatticeList.latticeCount <= 0 && CanSwitchLattice(thisLattice))
                    {
                        UI_ItemUI thisPropsItem = thisPropsLayer.layerObject.GetComponent<UI_ItemUI>();
                        // A Line prop pairs with the first neighbour that can be lined and has a
                        // Deful item. The hint is the prop plus that neighbour's connected run of
                        // equal items.
                        if (thisPropsItem.popPropsType == PopPropsType.Line)
                        {
                            List<Lattice> sideLattices = latticeMatrix.GetSideLattice(x, y, true);
                            for (int i2 = 0; i2 < sideLattices.Count; i2++)
                            {
                                Lattice thisSideLattice = sideLattices[i2];
                                if (IsCanLineLattice(thisSideLattice) && GetDefulItemUILayerFromLattice(thisSideLattice) != null)
                                {
                                    List<Lattice> getSameLattices = GetSameLatticesInSide(thisSideLattice);
                                    fallbackPopLatticeList = new PopLatticeList();
                                    fallbackPopLatticeList.AddLattice(thisLattice);
                                    fallbackPopLatticeList.AddRangeLattice(getSameLattices);
                                    break;
                                }
                            }
                        }
                        else if (thisPropsItem.popPropsType == PopPropsType.SamePop)
                        {
                            // A SamePop pairs with the first swappable neighbour holding a Deful
                            // item.
                            List<Lattice> sideLattices = latticeMatrix.GetSideLattice(x, y, true);
                            for (int i2 = 0; i2 < sideLattices.Count; i2++)
                            {
                                Lattice thisSideLattice = sideLattices[i2];
                                if (CanSwitchLattice(thisSideLattice) && GetDefulItemUILayerFromLattice(thisSideLattice) != null)
                                {
                                    fallbackPopLatticeList = new PopLatticeList();
                                    fallbackPopLatticeList.AddLattice(thisLattice);
                                    fallbackPopLatticeList.AddLattice(thisSideLattice);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Any other prop pairs with a swappable neighbour that also holds a
                            // prop other than Line, matching the prop-with-prop combos.
                            List<Lattice> sideLattices = latticeMatrix.GetSideLattice(x, y, true);
                            for (int i2 = 0; i2 < sideLattices.Count; i2 ++)
                            {
                                Lattice thisSideLattice = sideLattices[i2];
                                if (CanSwitchLattice(thisSideLattice))
                                {
                                    Lattice.LatticeLayer getLayer = GetPropsLayerFromLattice(thisSideLattice);
                                    if (getLayer != null)
                                    {
                                        UI_ItemUI sidePropsItem = getLayer.layerObject.GetComponent<UI_ItemUI>();
                                        if (sidePropsItem.popPropsType != PopPropsType.Line)
                                        {
                                            fallbackPopLatticeList = new PopLatticeList();
                                            fallbackPopLatticeList.AddLattice(thisLattice);
                                            fallbackPopLatticeList.AddLattice(thisSideLattice);
                                            break;
                                        }
                                    }
                                }
                            }
                        }


                        
                    }
                }
            }
        }
        
        // Used only when no pattern swap was found; any hint still showing is cleared before the
        // new one replaces it.
        if (fallbackPopLatticeList != null && fallbackPopLatticeList.latticeCount > 0)
        {
            ClearPromptLattice();
            whetherPopLattice = fallbackPopLatticeList;
        }
        else
        {
            whetherPopLattice = null;
        }
    }
    /// <summary>
    /// Line mode: the first cell (x outer, y inner) whose connected run of equal Deful items has 3
    /// or more cells becomes the hint. Failing that, the first Line prop found is used. If neither
    /// exists the list is empty.
    /// </summary>
    void WhetherCanGaming_Line()
    {
        PopLatticeList fallbackPopLatticeList = new PopLatticeList();
        PopLatticeList validPopLatticeList = new PopLatticeList();
        for (int x = 0; x < latticeMatrix.xCount; x ++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y ++)
            {
                // A fresh list per cell, so it is empty when passed to GetSameLatticesInSide.
                List<Lattice> excludeLattices = new List<Lattice>();
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                // Only the first line prop in scan order is kept.
                if (fallbackPopLatticeList.latticeCount <= 0 && IsLineProps(thisLattice))
                {
                    fallbackPopLatticeList.AddLattice(thisLattice);
                }
                // Connected cells with the same Deful item, searched with isQuartet false.
                List<Lattice> sameLattices = GetSameLatticesInSide(thisLattice, excludeLattices);
                excludeLattices.AddRange(sameLattices);
                // A run of 3 or more cells is a valid move.
                if (excludeLattices.Count >= 3)
                {
                    validPopLatticeList.AddRangeLattice(excludeLattices);
                    whetherPopLattice = validPopLatticeList;
                    return;
                }
            }
        }
        // The fallback list always exists, so an empty list is what signals that nothing was
        // found.
        if (fallbackPopLatticeList != null)
        {
            whetherPopLattice = fallbackPopLatticeList;
        }
        else
        {
            whetherPopLattice = null;
        }
    }

    /// <summary>
    /// Collects every swappable cell with a Deful item, swaps random pairs until one or none is
    /// left, and then settles items toward DropItem. The shuffle does not check for a new move; the
    /// match and move checks run again afterwards.
    /// </summary>
    void RearrangeItem()
    {
        List<Lattice> canSwitchLattices = new List<Lattice>();
        for (int x = 0; x < latticeMatrix.xCount; x++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                // Cells whose top layers cannot move, or that hold no Deful item, keep their
                // contents.
                if (CanSwitchLattice(thisLattice) && GetDefulItemUILayerFromLattice(thisLattice) != null)
                {
                    canSwitchLattices.Add(thisLattice);
                }
            }
        }
        // Each pass removes two cells, so a pool of 7 performs 3 swaps and leaves one cell
        // unchanged.
        while (canSwitchLattices.Count > 0)
        {
            if (canSwitchLattices.Count > 1)
            {
                Lattice randomLattice_1 = canSwitchLattices[UnityEngine.Random.Range(0, canSwitchLattices.Count)];
                canSwitchLattices.Remove(randomLattice_1);
                Lattice randomLattice_2 = canSwitchLattices[UnityEngine.Random.Range(0, canSwitchLattices.Count)];
                canSwitchLattices.Remove(randomLattice_2);
                SwitchLattice(randomLattice_1, randomLattice_2);
            }
            else
            {
                // A single leftover has no partner and stays where it is.
                canSwitchLattices.Clear();
            }
        }
        // Swapped items tween to their new cells before the next phase.
        SetAllItemPosition(GameStatus.DropItem);
    }

    /// <summary>
    /// Same one-start guard pattern.
    /// </summary>
    void Replaceditem()
    {
        if (!isDoReplacedItem)
        {
            isDoReplacedItem = true;
            StartCoroutine(DoReplacedItem());
        }
    }

    /// <summary>
    /// Applies queued replacement events. Events for the same item are merged with their counts
    /// added. Each event then receives random replaceable cells in turn, one per round, until its
    /// count is used up or cells run out. onReplacedItems is raised per event, and after 0.45
    /// seconds the Deful item in each chosen cell is swapped for the event's item.
    /// </summary>
    IEnumerator DoReplacedItem()
    {
        List<Item.SpecialEventSetting> mergedSpecialEvents = new List<Item.SpecialEventSetting>();
        List<Lattice> canReplacedLattices = new List<Lattice>();
        List<Item> specialItems = new List<Item>();
        // Merging adds counts onto the first event seen for each item, so two events of 2 and 3
        // become one of 5.
        for (int i = 0; i < replacedItemsSpecialEvents.Count; i ++)
        {
            Item.SpecialEventSetting thisSpecialEvent = replacedItemsSpecialEvents[i];
            Item.SpecialEventSetting haveSpecialEvent = null;
            for (int j = 0; j < mergedSpecialEvents.Count; j ++)
            {
                Item.SpecialEventSetting thisSEvent = mergedSpecialEvents[j];
                if (thisSEvent.item == thisSpecialEvent.item)
                {
                    haveSpecialEvent = thisSEvent;
                }
            }
            // specialItems lists the target items, so cells already holding one of them are not
            // picked.
            if (haveSpecialEvent != null)
            {
                haveSpecialEvent.count += thisSpecialEvent.count;
            }
            else
            {
                mergedSpecialEvents.Add(thisSpecialEvent);
                specialItems.Add(thisSpecialEvent.item);
            }
        }

        // A cell qualifies if it has a Deful layer, its top layer is touchable, and its item is
        // not one of the targets.
        for (int y = 0; y < latticeMatrix.yCount; y ++)
        {
            for (int x = 0; x < latticeMatrix.xCount; x ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                if (IsCanReplacedLattice(thisLattice, specialItems))
                {
                    canReplacedLattices.Add(thisLattice);
                }
            }
        }
        // newSpecialEvents holds the same event objects as mergedSpecialEvents, so decrementing
        // counts here changes the merged events too.
        List<Item.SpecialEventSetting> newSpecialEvents = new List<Item.SpecialEventSetting>();
        List<List<Lattice>> replacedItemLattices = new List<List<Lattice>>();
        newSpecialEvents.AddRange(mergedSpecialEvents);
        // Stops when all counts are used up or no cells remain.
        while (newSpecialEvents.Count > 0)
        {
            if (canReplacedLattices.Count <= 0)
            {
                break;
            }
            // Round robin: each remaining event gets one cell per pass. Example: A needs 2 and B
            // needs 1 with 5 cells free; pass one gives A and B one each and removes B, pass two
            // gives A its second cell.
            for (int i = 0; i < newSpecialEvents.Count && canReplacedLattices.Count > 0; i ++)
            {
                Item.SpecialEventSetting thisSEvent = newSpecialEvents[i];
                int slot = mergedSpecialEvents.IndexOf(thisSEvent);
                // Each event slot keeps its own cell list, so the list at index slot pairs with
                // mergedSpecialEvents[slot].
                while (replacedItemLattices.Count < (slot + 1))
                {
                    replacedItemLattices.Add(new List<Lattice>());
                }
                Lattice reLattice = canReplacedLattices[UnityEngine.Random.Range(0, canReplacedLattices.Count)];
                replacedItemLattices[slot].Add(reLattice);
                canReplacedLattices.Remove(reLattice);
                // An event whose count reaches zero is removed, so it gets no more cells.
                thisSEvent.count -= 1;
                if (thisSEvent.count <= 0)
                {
                    newSpecialEvents.Remove(thisSEvent);
                }
            }
        }
        // Lists were padded up to each event's slot, so every index has a matching event in
        // mergedSpecialEvents.
        for (int i = 0; i < replacedItemLattices .Count; i ++)
        {
            List<Lattice> thisReLattices = replacedItemLattices[i];
            Item.SpecialEventSetting thisEvent = mergedSpecialEvents[i];
            onReplacedItems(thisReLattices, thisEvent.item);
        }
        
        // A 0.45-second pause before the items are replaced.
        yield return new WaitForSeconds(0.45f);
        // Each listed cell's Deful item becomes the event's item and plays Show.
        for (int i = 0; i < replacedItemLattices.Count; i++)
        {
            List<Lattice> thisReLattices = replacedItemLattices[i];
            Item.SpecialEventSetting thisEvent = mergedSpecialEvents[i];
            for (int k = 0; k < thisReLattices.Count; k ++)
            {
                Lattice thisRLattice = thisReLattices[k];
                LatticeReplacedDefulItem(thisRLattice, thisEvent.item);
                SetLatticeItemStatus(thisRLattice, ItemGaingType.Show);
            }
        }
        // The new items may complete matches, so the match check runs next.
        SetGameStatus(GameStatus.ComputingCompose);
        replacedItemsSpecialEvents.Clear();
        isDoReplacedItem = false;
    }

    /// <summary>
    /// Turns the cell's Deful item into another item in place. The old item is reported dead and
    /// the new one loaded, so GamingData's counts stay consistent; the death report also reaches
    /// onItemDieEvent.
    /// </summary>
    void LatticeReplacedDefulItem(Lattice thisLattice, Item defulItem)
    {
        Lattice.LatticeLayer getLayer = GetDefulItemUILayerFromLattice(thisLattice);
        if (getLayer != null)
        {
            UI_ItemUI thisItemUI = getLayer.layerObject.GetComponent<UI_ItemUI>();
            // Raised with count 1 before SetItem, so handlers still see the old item.
            if (onItemDie != null)
            {
                onItemDie(thisItemUI, 1);
            }
            // The same UI object is reused; only its item changes.
            thisItemUI.SetItem(defulItem);
            if (onItemLoad != null)
            {
                onItemLoad(defulItem);
            }
            SetLatticeItemStatus(thisLattice, ItemGaingType.Show);
        }
    }

    /// <summary>
    /// Runs every frame during MoveAllItem. Hidden items and those that no longer need to move are
    /// dropped, stopped tweens still short of their target are restarted, and finished dying items
    /// are deactivated. When nothing is moving or dying, play goes on to movedGameStatus.
    /// </summary>
    void MoveAllItem()
    {
        for (int i = 0; i < curMoveItem.Count; i ++)
        {
            UI_ItemUI thisItemUI = curMoveItem[i];

            // Hidden items stop moving and leave the list.
            if (thisItemUI.isHide)
            {
                thisItemUI.ClearMove();
                curMoveItem.Remove(thisItemUI);
                continue;
            }
            // Items that have arrived leave the list.
            if (!thisItemUI.needMove)
            {
                curMoveItem.Remove(thisItemUI);
            }
            else
            {
                // A tween that was disabled before reaching its target is switched on again.
                if (!thisItemUI.getTweenPosition.enabled && thisItemUI.transform.localPosition != thisItemUI.getTweenPosition.to)
                {
                    thisItemUI.getTweenPosition.enabled = true;
                    Debug.Log(thisItemUI.transform.localPosition + "___" + thisItemUI.getTweenPosition.to);
                }
                if (!thisItemUI.isMoving)
                {
                    thisItemUI.StartMove();
                }
            }
        }
        // A dying item counts as done once it is hidden; it is then deactivated and removed.
        for (int i = 0; i < curDeathingItem.Count; i++)
        {
            if (curDeathingItem[i].isHide && curDeathingItem[i].gameObject.activeSelf)
            {
                UI_ItemUI removeItem = curDeathingItem[i];
                curDeathingItem[i].gameObject.SetActive(false);
                curDeathingItem.Remove(removeItem);
            }
        }
        // Both lists must be empty. Items added by SetAllItemPosition, and deaths recorded by
        // LatticeLayerDie, both hold the transition back.
        if (curMoveItem.Count <= 0 && curDeathingItem.Count <= 0)
        {
            SetGameStatus(movedGameStatus);
        }
    }

    /// <summary>
    /// Each frame of Gaming: after 4 idle seconds the hint is shown once, then the mode's input
    /// handler runs. Any press clears the hint and restarts the timer.
    /// </summary>
    void Gaming()
    {

        switch (gameMode)
        {
            case GameMode.PopCompose:
            case GameMode.Match_3:
                // Not shown while the player is holding a press, and only once per idle period.
                if ((Time.time - gamingTime) > 4.0f && !isPromptedLattice && !isTouching)
                {
                    if (whetherPopLattice != null)
                    {
                        for(int i = 0; i < whetherPopLattice.latticeCount; i ++)
                        {
                            SetLatticeItemStatus(whetherPopLattice.GetLattice(i), ItemGaingType.Prompt);
                        }
                    }
                    isPromptedLattice = true;
                }
                GamingMatch_3();
                break;
            case GameMode.Line:
                GamingLine();
                break;
        }

        

        // Any press, on the board or not, hides the hint and restarts the idle timer.
        if (Input.GetMouseButtonDown(0))
        {
            ClearPromptLattice();
        }
    }

    /// <summary>
    /// Swap input. A press on a touchable cell selects it, and a press on the selected cell marks
    /// it to be deselected on release. Dragging onto a 4-way neighbour swaps the two if both can
    /// move, then settles and goes to the props combo check or the normal match check. A selected
    /// Line prop switches to line tracing.
    /// </summary>
    void GamingMatch_3()
    {
        if (Input.GetMouseButtonDown(0))
        {
            lineLattices.Clear();
            Lattice touchLattice = GetTouchLattice();
            if (!Lattice.IsNull(touchLattice))
            {
                // The top layer must be touchable; otherwise the press is ignored apart from
                // clearing lineLattices.
                if (IsTouchLattice(touchLattice))
                {
                    isTouching = true;
                    // A second press on the same cell does not deselect at once, so a drag from it
                    // can still swap.
                    if (curSelectLattice == touchLattice)
                    {
                        clearSelectLattice = true;
                    }
                    else
                    {
                        // A different cell replaces the previous selection, which is deselected
                        // first.
                        if (curSelectLattice != null)
                        {
                            SetLatticeItemStatus(curSelectLattice, ItemGaingType.CancelSelect);
                        }
                        curSelectLattice = touchLattice;
                        lineLattices.Add(touchLattice);
                        SetLatticeItemStatus(touchLattice, ItemGaingType.OnSelect);
                    }
                }
            }
            else
            {
                // A press off the board ends dragging but keeps the current selection.
                isTouching = false;
            }
        }

        if (isTouching)
        {
            // A Line prop works as the start of a traced line instead of a swap.
            if (IsLineProps(curSelectLattice))
            {
                GamingLine();
            }
            else
            {
                if (Input.GetMouseButton(0))
                {
                    if (isTouching)
                    {
                        Lattice thisLattice = GetTouchLattice();
                        // The target must be touchable and share an edge (IsSideLattice with
                        // isQuartet true), and SwitchLattice must succeed. The swap already
                        // happens here; ComputingCompose reverts it if nothing matches.
                        if (!Lattice.IsNull(thisLattice) && IsTouchLattice(thisLattice) && IsSideLattice(curSelectLattice, thisLattice) && SwitchLattice(curSelectLattice, thisLattice))
                        {
                            curTouchLattice = thisLattice;
                            isTouching = false;
                            clearSelectLattice = false;
                            // A prop on either side makes the combo check run first.
                            if (IsHavePopPropLattice(curSelectLattice) || IsHavePopPropLattice(curTouchLattice))
                            {
                                SetAllItemPosition(GameStatus.ComputingPopPropsSwitch);
                            }
                            else
                            {
                                SetAllItemPosition(GameStatus.ComputingCompose);
                            }
                        }
                    }
                }

                // On release, the selection is cleared if the press was on the already selected
                // cell and no swap happened.
                if (Input.GetMouseButtonUp(0))
                {
                    // Clears lineLattices once it holds 3 or more cells.
                    if (lineLattices.Count >= 3)
                    {
                        lineLattices.Clear();
                    }
                    //Clear Last
                    if (clearSelectLattice)
                    {
                        // Deselects and forgets the selected cell.
                        clearSelectLattice = false;
                        if (curSelectLattice != null)
                        {
                            SetLatticeItemStatus(curSelectLattice, ItemGaingType.CancelSelect);
                        }
                        curSelectLattice = null;
                    }
                    isTouching = false;

                }
            }
        }
    }

    /// <summary>
    /// Line tracing. A press starts a line on any cell. Dragging adds a neighbour (diagonals
    /// allowed) that can be lined and either has the same Deful item as the previous cell or is
    /// next to a Line prop. Dragging back over the line cuts it after that cell. Release pops the
    /// line if it is long enough and cancels it otherwise.
    /// </summary>
    void GamingLine()
    {
        // Unlike swap mode, any existing cell can start a line, touchable or not.
        if (Input.GetMouseButtonDown(0))
        {
            lineLattices.Clear();
            Lattice touchLattice = GetTouchLattice();
            if (!Lattice.IsNull(touchLattice))
            {
                isTouching = true;
                curSelectLattice = touchLattice;
                lineLattices.Add(touchLattice);
                SetLatticeItemStatus(touchLattice, ItemGaingType.OnSelect);
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (isTouching)
            {
                Lattice thisLattice = GetTouchLattice();
                if (!Lattice.IsNull(thisLattice))
                {
                    // Work is done only when the pointer enters a new cell, not on every frame
                    // over the same one.
                    if (curTouchLattice != thisLattice)
                    {
                        Lattice beforeLattice = lineLattices[lineLattices.Count - 1];
                        curTouchLattice = thisLattice;
                        // Cells already in the line are handled by the cut-back branch below.
                        if (!lineLattices.Contains(thisLattice))
                        {
                            // isQuartet false: any cell within one step in x and y, diagonals
                            // included.
                            if (IsSideLattice(beforeLattice, thisLattice, false))
                            {
                                bool have = false;
                                Lattice.LatticeLayer thisDefulLayer = GetDefulItemUILayerFromLattice(thisLattice);
                                Lattice.LatticeLayer beforeDefulLayer = GetDefulItemUILayerFromLattice(beforeLattice);
                                // The cell is checked top-down for isCanLine; an isStopLine layer
                                // blocks the search.
                                if (IsCanLineLattice(thisLattice))
                                {
                                    if (thisDefulLayer != null && beforeDefulLayer != null)
                                    {
                                        // Plain chaining needs the exact same Deful item, with no
                                        // expand-item matching.
                                        if (thisDefulLayer.layerObject.GetComponent<UI_ItemUI>().item == beforeDefulLayer.layerObject.GetComponent<UI_ItemUI>().item)
                                        {
                                            have = true;
                                        }
                                    }
                                    else if (IsLineProps(beforeLattice) || IsLineProps(thisLattice))
                                    {
                                        have = true;
                                    }
                                    if (have)
                                    {
                                        lineLattices.Add(thisLattice);
                                        SetLatticeItemStatus(thisLattice, ItemGaingType.OnSelect);
                                    }
                                }
                            }
                        }
                        else 
                        {
                            // Dragging back onto a cell already in the line cuts it after that
                            // cell. Example: line a,b,c,d, drag onto b: c and d are deselected and
                            // removed, leaving a,b.
                            int goBackIndex = 0;
                            bool isGoBack = false;
                            for (int i = 0; i < lineLattices.Count; i ++)
                            {
                                Lattice getLattice = lineLattices[i];
                                if (isGoBack)
                                {
                                    SetLatticeItemStatus(lineLattices[i], ItemGaingType.CancelSelect);
                                }
                                if (getLattice == thisLattice)
                                {
                                    goBackIndex = i;
                                    isGoBack = true;
                                }
                            }
                            // Removes everything after goBackIndex; when the pointer is on the
                            // last cell nothing is removed.
                            lineLattices.RemoveRange(goBackIndex + 1, lineLattices.Count - goBackIndex - 1);
                        }
                        // The label, follow items and sound update only when the pointer is on the
                        // line's end.
                        if (thisLattice == lineLattices[lineLattices.Count - 1])
                        {
                            // The count label is created once per trace, reused while dragging,
                            // and released on mouse up.
                            if (thisShowLineCountLabel == null)
                            {
                                thisShowLineCountLabel = ScoreHUDRoot.inter.Show(lineLattices.Count.ToString(), GetLatticeLocalPosition(lineLattices[0]));
                            }
                            else
                            {
                                ScoreHUDRoot.inter.LabelShow(lineLattices.Count.ToString(), GetLatticeLocalPosition(lineLattices[0]), thisShowLineCountLabel);
                            }
                            // Follow layers first return to their own cells, so only the current
                            // line's set is moved.
                            for (int i = 0; i < fllowLineItemUI.Count; i++)
                            {
                                fllowLineItemUI[i].fllowLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(fllowLineItemUI[i].startLattice);
                            }
                            fllowLineItemUI.Clear();
                            // Every layer on the line marked isFllowLine is collected with its
                            // start cell.
                            for (int i = 0; i < lineLattices.Count; i++)
                            {
                                Lattice thisFllowItemLattice = lineLattices[i];
                                for (int k = 0; k < thisFllowItemLattice.defulLayerCount; k++)
                                {
                                    Lattice.LatticeLayer thisLayer = thisFllowItemLattice.GetDefulLayer(k);
                                    UI_ItemUI thisItemUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
                                    if (thisItemUI.isFllowLine)
                                    {
                                        fllowLineItemUI.Add(new FllowLineItemInfo(thisFllowItemLattice, thisLayer));
                                    }
                                }
                            }
                            // Follow layers are drawn at the line's end; only their displayed
                            // position changes here.
                            for (int i = 0; i < fllowLineItemUI.Count; i++)
                            {
                                fllowLineItemUI[i].fllowLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(thisLattice);
                            }
                            // The setting at index length-1 gives the award sound for this length,
                            // or the generic line sound when it has no award.
                            LinePopSetting.LineSettingInfo thisSettingInfo = linePopSetting.GetSettingInfo(lineLattices.Count - 1);
                            if (thisSettingInfo != null)
                            {
                                if (thisSettingInfo.haveAward && thisSettingInfo.sound != null)
                                {
                                    AudionManger.inter.Play(thisSettingInfo.sound);
                                }
                                else if (linePopSetting.lineSound != null)
                                {
                                    AudionManger.inter.Play(linePopSetting.lineSound);
                                }
                            }
                        }
                        HighlightLineItem();
                    }
                }
            }
        }

        // Release: the line pops if it has at least 3 cells, or at least 2 when it began on a Line
        // prop. A popping line moves its follow layers onto the end cell; a line too short is
        // cancelled and the follow layers return home.
        if (Input.GetMouseButtonUp(0))
        {
            thisShowLineCountLabel = null;
            bool clearHead = false;
            // A line started from a Line prop needs only 2 cells.
            if (IsLineProps(curSelectLattice))
            {
                if (lineLattices.Count >= 2)
                {
                    SetGameStatus(GameStatus.PopLineLattice);
                }
                else
                {
                    clearHead = true;
                }
            }
            else
            {
                // A plain line needs 3 cells.
                if (lineLattices.Count >= 3)
                {
                    SetGameStatus(GameStatus.PopLineLattice);
                }
                else
                {
                    clearHead = true;
                }
            }
            curSelectLattice = curTouchLattice = null;
            // Cancel: every line cell is deselected, the follow layers go back and the line is
            // cleared.
            if (clearHead)
            {
                for (int i = 0; i < lineLattices.Count; i++)
                {
                    SetLatticeItemStatus(lineLattices[i], ItemGaingType.CancelSelect);
                }
                for (int i = 0; i < fllowLineItemUI.Count; i++)
                {
                    FllowLineItemInfo fllowInfo = fllowLineItemUI[i];
                    fllowInfo.fllowLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(fllowInfo.startLattice);
                }
                lineLattices.Clear();
            }
            else
            {
                // Follow layers move from their start cells into the end cell's stack, so they pop
                // with that cell.
                Lattice toPopHead = lineLattices[lineLattices.Count - 1];
                for (int i = 0; i < fllowLineItemUI.Count; i++)
                {
                    FllowLineItemInfo fllowInfo = fllowLineItemUI[i];
                    // The layer object stays the same; it only moves to another cell's stack.
                    fllowInfo.startLattice.RemoveDefulLayer(fllowInfo.fllowLayer);
                    toPopHead.AddDefulLayer(fllowInfo.fllowLayer);
                }
            }
            fllowLineItemUI.Clear();

            ClearHighlightLattice();
            isTouching = false;
        }

    }

    /// <summary>
    /// Dims cells that cannot continue the line. Cells on the line, cells with the same full item
    /// as the line's end, and Line props stay at full alpha; other cells with a full item drop to
    /// 0.5. Cells with no full item are left as they are.
    /// </summary>
    void HighlightLineItem()
    {
        if (lineLattices.Count > 0)
        {
            Lattice cur_Lattice = lineLattices[lineLattices.Count - 1];
            UI_ItemUI cur_ItemUI = GetFirstFullItemFromLattice(cur_Lattice);
            // Ending on a Line prop lifts all dimming, since any item can follow it.
            if (IsLineProps(cur_Lattice))
            {
                ClearHighlightLattice();
                return;//Start Or End Object is Lineing
            }

            // Compares against the line end's full item, so the allowed set changes as the line
            // grows.
            for (int x = 0; x < latticeMatrix.xCount; x ++)
            {
                for (int y = 0; y < latticeMatrix.yCount; y ++)
                {
                    Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                    if (lineLattices.Contains (thisLattice))
                    {
                        SetLatticeAlpha(thisLattice, 1.0f);
                    }
                    else
                    {
                        UI_ItemUI itemUI = GetFirstFullItemFromLattice(thisLattice);
                        if (itemUI != null)
                        {
                            if (itemUI.item == cur_ItemUI.item)
                            {
                                SetLatticeAlpha(thisLattice, 1.0f);
                            }
                            else
                            {
                                if (IsLineProps(thisLattice))
                                {
                                    SetLatticeAlpha(thisLattice, 1.0f);
                                }
                                else
                                {
                                    // 0.5 alpha marks items that cannot be added next.
                                    SetLatticeAlpha(thisLattice, 0.5f);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets every layer on the board back to full alpha.
    /// </summary>
    void ClearHighlightLattice()
    {
        for (int x = 0; x < latticeMatrix.xCount; x++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                SetLatticeAlpha(thisLattice, 1.0f);
            }
        }
    }

    /// <summary>
    /// True if any layer in the stack is a PopProps of type Line.
    /// </summary>
    bool IsLineProps(Lattice thisLattice)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return false;
        }
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i --)
        {
            UI_ItemUI curUI = thisLattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>();
            if (curUI.item.itemType == ItemType.PopProps && curUI.item.popPropsType == PopPropsType.Line)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the stack top-down. The first isCanLine layer allows lining; an isStopLine layer hides
    /// everything below it.
    /// </summary>
    bool IsCanLineLattice(Lattice thisLattice)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return false;
        }
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i --)
        {
            UI_ItemUI thisUI = thisLattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>();
            if (thisUI.isCanLine)
            {
                return true;
            }
            else if (thisUI.isStopLine)
            {
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// Casts a ray from itemCamera through the mouse. A hit on a collider tagged "Item" is mapped
    /// to a cell through the collider's local position, which matches the cell grid.
    /// </summary>
    Lattice GetTouchLattice()
    {
        Ray ray = itemCamera.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            // Hits on anything not tagged "Item" return null.
            if (hit.collider.tag == "Item")
            {
                // Uses local, not world, coordinates, relying on items sitting at x*itemSize,
                // y*itemSize under itemRoot.
                return GetLatticeFromPosition(hit.collider.transform.localPosition.x, hit.collider.transform.localPosition.y);
            }
        }
        return null;
    }

    /// <summary>
    /// Divides by itemSize and truncates. Example: (300,140) gives cell (2,1); a slightly negative
    /// value such as -50 also truncates to 0.
    /// </summary>
    public Lattice GetLatticeFromPosition(float xPos, float yPos)
    {
        // The int cast rounds toward zero.
        int x = (int)(xPos / itemSize);
        int y = (int)(yPos / itemSize);
        return latticeMatrix.GetLattice(x, y);
    }
    #endregion

    /// <summary>
    /// Returns the unbroken run of touchable layers from the top down, top first. The first
    /// non-touchable layer ends the run.
    /// </summary>
    List<Lattice.LatticeLayer> GetCanSwitchLayer(Lattice thisLattice)
    {
        List<Lattice.LatticeLayer> canSwitchLayer = new List<Lattice.LatticeLayer>();
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
        {
            Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(i);
            // Layers below a non-touchable one never move with a swap.
            if (thisLayer.layerObject.GetComponent<UI_ItemUI>().isTouch)
            {
                canSwitchLayer.Add(thisLayer);
            }
            else 
            {
                break;
            }
        }
        return canSwitchLayer;
    }

    /// <summary>
    /// True only when both cells have at least one movable layer.
    /// </summary>
    bool CanSwitchLattice(Lattice thisLattice, Lattice targetLattice)
    {
        if (CanSwitchLattice(thisLattice) && CanSwitchLattice(targetLattice))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// False for a missing cell or one whose top layer is not touchable.
    /// </summary>
    bool CanSwitchLattice(Lattice thisLattice)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return false;
        }
        List<Lattice.LatticeLayer> thisCanSwitchLayer = GetCanSwitchLayer(thisLattice);
        if (thisCanSwitchLayer.Count <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Swaps the movable top runs of two cells, keeping each run's bottom-to-top order. Items get
    /// their new tween targets, and both cells are marked isDroping. The cells are not checked for
    /// being neighbours here.
    /// </summary>
    bool SwitchLattice(Lattice thisLattice, Lattice targetLattice)
    {
        if (Lattice.IsNull(thisLattice) || Lattice.IsNull(targetLattice))
        {
            return false;
        }
        List<Lattice.LatticeLayer> thisCanSwitchLayer = GetCanSwitchLayer(thisLattice);
        List<Lattice.LatticeLayer> targetCanSwitchLayer = GetCanSwitchLayer(targetLattice);
        if (thisCanSwitchLayer.Count <= 0 || targetCanSwitchLayer.Count <= 0)
        {
            return false;
        }
        // Selection and highlight are cleared before the layers move.
        SetLatticeItemStatus(thisLattice, ItemGaingType.CancelSelect);
        SetLatticeItemStatus(targetLattice, ItemGaingType.CancelSelect);
        // Both runs are removed before either is added, so neither cell's new stack mixes in its
        // own old layers.
        thisLattice.RemoveRangeDefulLayer(thisCanSwitchLayer);
        targetLattice.RemoveRangeDefulLayer(targetCanSwitchLayer);

        // The lists hold the top layer first, so adding from the end puts the bottom layer back
        // first.
        for (int i = targetCanSwitchLayer.Count - 1; i >= 0; i --)
        {
            thisLattice.AddDefulLayer(targetCanSwitchLayer[i]);
            Vector3 thisLatticePos = GetLatticeLocalPosition(thisLattice.x, thisLattice.y);
            targetCanSwitchLayer[i].layerObject.GetComponent<UI_ItemUI>().SetPos(thisLatticePos.x, thisLatticePos.y);
        }
        for (int i = thisCanSwitchLayer.Count - 1; i >= 0; i--)
        {
            targetLattice.AddDefulLayer(thisCanSwitchLayer[i]);
            Vector3 thisLatticePos = GetLatticeLocalPosition(targetLattice.x, targetLattice.y);
            thisCanSwitchLayer[i].layerObject.GetComponent<UI_ItemUI>().SetPos(thisLatticePos.x, thisLatticePos.y);
        }

        // The flag lets ComputingCompose prefer these cells for compose results.
        thisLattice.isDroping = targetLattice.isDroping = true;
        return true;
    }

    void ChooseUseProps()
    {

    }

    /// <summary>
    /// Entry point for puzzle props, ignored while a previous use is still running. It clears the
    /// hint and starts the prop.
    /// </summary>
    public void UsePuzzleProps(PuzzlePopProps.PropsData useProp, Lattice thisLattice)
    {
        if (!isDoUsePuzzleProps)
        {
            ClearPromptLattice();
            StartCoroutine(DoUsePuzzleProps(useProp, thisLattice));
            isDoUsePuzzleProps = true;
        }
    }

    /// <summary>
    /// Applies a puzzle prop to a cell and then runs a drop pass. ClearLattice pops the cell,
    /// Horizontal stacks a horizontal prop and pops it, and SamePop clears the cell and fires a
    /// SamePop with its former item. ITNProps runs the ITN phase directly.
    /// </summary>
    IEnumerator DoUsePuzzleProps(PuzzlePopProps.PropsData useProp, Lattice thisLattice)
    {
        // A cell with no Deful item falls back to the last Deful item popped anywhere, so SamePop
        // still has a target.
        Item sameItem = lastPopItem;
        Lattice.LatticeLayer thisDefulLayer = GetDefulItemUILayerFromLattice(thisLattice);
        if (thisDefulLayer != null)
        {
            sameItem = thisDefulLayer.layerObject.GetComponent<UI_ItemUI>().item;
        }
        switch (useProp.propsType)
        {
            // isPop false, so neighbouring cells are not side-popped.
            case PuzzlePopProps.PuzzlePopPropsType.ClearLattice:
                yield return StartCoroutine(LatticePop(thisLattice, false, sameItem, GamePopType.DefulPop));
                break;
            // The new prop sits on top, so it fires first when the cell is popped.
            case PuzzlePopProps.PuzzlePopPropsType.Horizontal:
                Item addItem = itemManger.GetItem(PopPropsType.HorizontalPop);
                Lattice.LatticeLayer addLayer = GetLatticeLayer(addItem);
                addLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(thisLattice);
                thisLattice.AddDefulLayer(addLayer);
                yield return StartCoroutine(LatticePop(thisLattice, false, sameItem, GamePopType.DefulPop));
                break;
            // The cell is emptied first; the item recorded before clearing decides what the
            // SamePop removes.
            case PuzzlePopProps.PuzzlePopPropsType.SamePop:
                // Awaited, so the cell is empty before the prop is added.
                yield return StartCoroutine(ClearLatticeAllLayer(thisLattice));
                Item addSameItem = itemManger.GetItem(PopPropsType.SamePop);
                Lattice.LatticeLayer addSameLayer = GetLatticeLayer(addSameItem);
                addSameLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(thisLattice);
                thisLattice.AddDefulLayer(addSameLayer);
                yield return StartCoroutine(LatticePop(thisLattice, false, sameItem, GamePopType.DefulPop));
                break;
            // Runs the ITN routine inline; it ends by setting Gaming, which the DropItem below
            // then replaces.
            case PuzzlePopProps.PuzzlePopPropsType.ITNProps:
                yield return StartCoroutine(DoITNDfulItemCount());
                break;
        }
        yield return new WaitForSeconds(0.2f);
        isDoUsePuzzleProps = false;
        // Always ends in a drop pass, so gaps left by the prop fill before play continues.
        SetGameStatus(GameStatus.DropItem);
    }

    /// <summary>
    /// Kills every layer in the cell, top-down and awaited one by one, as a player pop with no
    /// special events.
    /// </summary>
    IEnumerator ClearLatticeAllLayer(Lattice thisLattice)
    {
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
        {
            Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(i);
            UI_ItemUI thisItemUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
            // Forcing life to 1 makes each layer die from a single hit, whatever its health was.
            thisItemUI.life = 1;
            yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLayer, true, 0.0f, 0, false));
        }
    }

    /// <summary>
    /// Same one-start guard; the flag is set after the start because the coroutine's first yield
    /// comes before any line that reads it.
    /// </summary>
    void LevelCompose()
    {
        if (!isDoLevelCompose)
        {
            StartCoroutine(DoLevelCompose());
            isDoLevelCompose = true;
        }
    }

    /// <summary>
    /// Plays the LevelCompose status column by column, 0.07 seconds apart. After 2 seconds it
    /// cancels them the same way, then moves on to spending leftover steps.
    /// </summary>
    IEnumerator DoLevelCompose()
    {
        for (int i = 0; i < latticeMatrix.xCount; i ++)
        {
            for (int k = 0; k < latticeMatrix.yCount; k ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(i, k);
                SetLatticeItemStatus(thisLattice, ItemGaingType.LevelCompose);
            }
            // The pause comes per column, giving a left-to-right sweep.
            yield return new WaitForSeconds(0.07f);
        }
        yield return new WaitForSeconds(2.0f);
        for (int i = 0; i < latticeMatrix.xCount; i++)
        {
            for (int k = 0; k < latticeMatrix.yCount; k++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(i, k);
                SetLatticeItemStatus(thisLattice, ItemGaingType.CancelSelect);
            }
            yield return new WaitForSeconds(0.07f);
        }
        // Leftover steps are spent before LevelPass is reached.
        SetGameStatus(GameStatus.ClearSurplusStep);
        isDoLevelCompose = false;
    }

    /// <summary>
    /// Loops until the steps are used up: each DoClearSurplusStep ends by returning here. At zero
    /// steps the level passes.
    /// </summary>
    void ClearSurplusStep()
    {
        if (!isDoClearSurplusStep)
        {
            isDoClearSurplusStep = true;
            // With no steps left there is nothing to spend, and the level passes at once.
            if (gamingData.getGameStep > 0)
            {
                StartCoroutine(DoClearSurplusStep());
            }
            else
            {
                SetGameStatus(GameStatus.LevelPass);
            }
        }
    }
    /// <summary>
    /// Spends leftover steps. Props already on the board fire first. Then up to 12 remaining steps
    /// each become a random bonus prop in a band of plain cells and fire. A drop follows and the
    /// status returns to ClearSurplusStep for another round. Example: 20 steps take two rounds of
    /// 12 and 8, and the third call finds zero and passes.
    /// </summary>
    IEnumerator DoClearSurplusStep()
    {
        for (int x = 0; x < latticeMatrix.xCount; x ++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                Lattice.LatticeLayer popPropLayer = GetPropsLayerFromLattice(thisLattice);
                if (popPropLayer != null)
                {
                    UI_ItemUI thisItemUI = popPropLayer.layerObject.GetComponent<UI_ItemUI>();
                    // Only Bomb, HorizontalPop, VerticalPop and SamePop props are fired here.
                    if (thisItemUI.popPropsType == PopPropsType.Bomb || thisItemUI.popPropsType == PopPropsType.HorizontalPop || thisItemUI.popPropsType == PopPropsType.VerticalPop || thisItemUI.popPropsType == PopPropsType.SamePop)
                    {
                        // A bomb forced to life 1 dies in one explosion, so it does not stay on
                        // the board.
                        if(thisItemUI.popPropsType == PopPropsType.Bomb)
                        {
                            thisItemUI.life = 1;
                        }
                        // lastPopItem serves as sameItem, so a SamePop clears the most recently
                        // popped item.
                        yield return StartCoroutine(LatticePop(thisLattice, true, lastPopItem, GamePopType.DefulPop));
                    }
                }
            }
        }
        // A 0.5-second pause for the prop pops to play out.
        yield return new WaitForSeconds(0.5f);
        List<Lattice> defulLattices = new List<Lattice>();
        for (int x = 0; x < latticeMatrix.xCount; x++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                if (GetDefulItemUILayerFromLattice(thisLattice) != null)
                {
                    defulLattices.Add(thisLattice);
                }
            }
        }
        // The remaining pieces are split into 12 equal bands, and one bonus prop is dropped in
        // each band. With 30 plain pieces, bandSize is 2 and band k picks index 2k or 2k+1. Below
        // 12 pieces bandSize is 0, so Random.Range(0,0) returns 0 and every pick lands on the first lattice.
        int bandSize = Mathf.FloorToInt(defulLattices.Count / 12.0f);
        List<Lattice> bonusPropLattices = new List<Lattice>();
        // Up to 12 bonus props, but the step check inside stops early once steps run out.
        for (int bombC = 0; bombC < 12; bombC ++)
        {
            // Each placement spends one step (onGameStepChange(-1) below), which also ends the
            // loop.
            if (gamingData.getGameStep > 0)
            {
                PopPropsType[] addPropsType = new PopPropsType[]{ PopPropsType.HightScoreBomb, PopPropsType.HorizontalPop, PopPropsType.VerticalPop};
                int latticeIndex = UnityEngine.Random.Range(bombC * bandSize, bombC * bandSize + bandSize);
                Lattice thisAddLattice = defulLattices[latticeIndex];
                Lattice.LatticeLayer bonusPropLayer = GetLatticeLayer(itemManger.GetItem(addPropsType[UnityEngine.Random.Range(0, addPropsType.Length)]));
                thisAddLattice.AddDefulLayer(bonusPropLayer);
                bonusPropLayer.layerObject.transform.localPosition = GetLatticeLocalPosition(thisAddLattice.x, thisAddLattice.y);
                // isPropsCanPop false keeps other bonus props' line and bomb sweeps from setting
                // this one off; it fires only in its own turn below.
                bonusPropLayer.layerObject.GetComponent<UI_ItemUI>().isPropsCanPop = false;
                SetLatticeItemStatus(thisAddLattice, ItemGaingType.Spawn);
                // This also marks the step changed, which feeds the bookkeeping in
                // onGameStatusChangeEvent.
                onGameStepChange(-1);
                bonusPropLattices.Add(thisAddLattice);
                AddForceToLattice(thisAddLattice);
                Vector3 linePos = itemRoot.transform.TransformPoint(GetLatticeLocalPosition(thisAddLattice));
                // Particles fly from the step counter to the cell so each step is seen turning
                // into a prop.
                FllowLineParticles.inter.Spawn(gamingData.stepUITransform.position, linePos);
                yield return new WaitForSeconds(0.3f);
            }
        }
        // Each bonus cell is popped in placement order, awaited, with 0.2 seconds between.
        for (int thisBombC = 0; thisBombC < bonusPropLattices.Count; thisBombC ++)
        {
            yield return StartCoroutine (LatticePop(bonusPropLattices[thisBombC], true, null, GamePopType.DefulPop));
            yield return new WaitForSeconds(0.2f);
        }
        // Cleared before the status returns to ClearSurplusStep, so the next round can start.
        isDoClearSurplusStep = false;
        // Starts the drop coroutine directly, unless one is already running, without changing the
        // status.
        DropItem();
        SetAllItemPosition(GameStatus.ClearSurplusStep);
    }

    /// <summary>
    /// True if any layer in the stack reports isFull; the check is not limited to the top layer.
    /// </summary>
    bool IsFullLattice(Lattice thisLattice)
    {
        for(int i = 0; i < thisLattice.defulLayerCount; i ++)
        {
            if (thisLattice.GetDefulLayer(i).layerObject != null && thisLattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>().isFull)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only the top layer decides whether the cell is touchable.
    /// </summary>
    bool IsTouchLattice(Lattice thisLattice)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return false;
        }
        if (thisLattice.GetLastDefulLayer() != null && thisLattice.GetLastDefulLayer().layerObject.GetComponent<UI_ItemUI>().isTouch)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True if any layer's item is of type Deful.
    /// </summary>
    bool IsDefulLattice(Lattice thisLattice)
    {
        for(int i = thisLattice.defulLayerCount - 1; i >= 0;i --)
        {
            Lattice.LatticeLayer getLayer = thisLattice.GetDefulLayer(i);
            if (getLayer.layerObject.GetComponent<UI_ItemUI>().item.itemType == ItemType.Deful)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tells whether column x at and above row y will fill from above. It walks upward from (x,y).
    /// The first full cell gives true if its top layer is droppable and false if it is fixed. An
    /// empty DropSpawn cell gives true. A missing cell or the board's top gives false.
    /// </summary>
    bool InSpawnLatticeRange(int x, int y)
    {
        for (int yPos = y; yPos < latticeMatrix.yCount; yPos ++)
        {
            Lattice thisLattice = latticeMatrix.GetLattice(x, yPos);
            if (!Lattice.IsNull(thisLattice))
            {
                // Only the nearest full cell matters: a droppable top will fall, a fixed one
                // blocks everything above it.
                if (IsFullLattice(thisLattice))
                {
                    Lattice.LatticeLayer lastLayer = thisLattice.GetLastDefulLayer();
                    if (lastLayer.layerObject.GetComponent<UI_ItemUI>().isDrop)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (thisLattice.isSpawn && thisLattice.latticeSpawnItemType == LatticeSpawnItemType.DropSpawn)
                {
                    return true;
                }
            }
            else
            {
                // A missing cell cuts the column, so nothing can arrive from above it.
                return false;
            }
        }
        return false;
    }



    /// <summary>
    /// Defaults to 4-way adjacency, as used for swaps.
    /// </summary>
    bool IsSideLattice(Lattice thisLattice, Lattice targetLattice)
    {
        return IsSideLattice(thisLattice, targetLattice, true);
    }

    /// <summary>
    /// Adjacency test. With isQuartet true, only cells sharing an edge count; with false, diagonals
    /// count too. The same cell is never a neighbour of itself.
    /// </summary>
    bool IsSideLattice(Lattice thisLattice, Lattice targetLattice, bool isQuartet)
    {
        if (Lattice.IsNull(thisLattice) || Lattice.IsNull(targetLattice))
        {
            return false;
        }
        if (thisLattice == targetLattice)
        {
            return false;
        }
        // This first condition allows the 8 surrounding cells; the 4-way case then also requires x
        // or y to be equal.
        if (Mathf.Abs(thisLattice.x - targetLattice.x) <= 1 && Mathf.Abs(thisLattice.y - targetLattice.y) <= 1)
        {
            if (isQuartet)
            {
                if (thisLattice.x == targetLattice.x || thisLattice.y == targetLattice.y)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the stack top-down for isSpecialTrigger, stopping at an isStopPop layer.
    /// </summary>
    bool IsSpecialTriggerLattice(Lattice thisLattice)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return false;
        }
        
        for(int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
        {
            Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(i);
            UI_ItemUI thisItemUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
            if (thisItemUI.isSpecialTrigger)
            {
                return true;
            }
            // A stopping layer hides triggers beneath it, matching how LatticePop stops there.
            if (thisItemUI.isStopPop)
            {
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// True if any layer in the stack is PopProps, not only the top one.
    /// </summary>
    bool IsHavePopPropLattice(Lattice thisLattice)
    {
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
        {
            Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(i);
            UI_ItemUI getUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
            if (getUI.itemType == ItemType.PopProps)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when both cells have a Deful layer and their topmost Deful items are the same
    /// item.
    /// </summary>
    bool IsSameDefulItemLattice(Lattice thisLattice, Lattice targetLattice)
    {
        Lattice.LatticeLayer thisLayer = GetDefulItemUILayerFromLattice(thisLattice);
        Lattice.LatticeLayer targetLayer = GetDefulItemUILayerFromLattice(targetLattice);
        if (thisLayer != null && targetLayer != null && thisLayer.layerObject.GetComponent<UI_ItemUI>().item == targetLayer.layerObject.GetComponent<UI_ItemUI>().item)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The UI item matches if its item equals the target, or if the target is one of its expand
    /// pop-compose items. A null on either side gives false.
    /// </summary>
    bool IsSameComposeItem(UI_ItemUI curItemUI, Item targetItem)
    {
        if ((curItemUI == null) || (targetItem == null))
        {
            return false;
        }
        if (curItemUI.item == targetItem || curItemUI.HaveExpandPopComposeItem(targetItem))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Searches the whole stack for the exact item.
    /// </summary>
    bool IsHaveItemInThisLattice(Lattice thisLattice, Item thisItem)
    {
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i --)
        {
            Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(i);
            UI_ItemUI thisItemUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
            if (thisItemUI.item == thisItem)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A replaceable cell has a Deful layer, a touchable top layer and an item not in the excluded
    /// list.
    /// </summary>
    bool IsCanReplacedLattice(Lattice thisLattice, List<Item> excludeItems)
    {
        Lattice.LatticeLayer thisDefulLayer = GetDefulItemUILayerFromLattice(thisLattice);
        if (thisDefulLayer == null)
        {
            return false;
        }
        if (!IsTouchLattice(thisLattice))
        {
            return false;
        }
        UI_ItemUI thisItemUI = thisDefulLayer.layerObject.GetComponent<UI_ItemUI>();
        if (excludeItems.Contains(thisItemUI.item))
        {
            return false;
        }
        return true;
    }

    #region LatticePop
    /// <summary>
    /// Shortcut for a player pop with no delay and special events enabled.
    /// </summary>
    IEnumerator LatticePop(Lattice thisLattice, bool isPop, Item sameItem, GamePopType popType)
    {
        yield return StartCoroutine(LatticePop(thisLattice, isPop, sameItem, popType, true, 0.0f, 0, true));
    }

    /// <summary>
    /// Same as above with a delay and death number for the death animation.
    /// </summary>
    IEnumerator LatticePop(Lattice thisLattice, bool isPop, Item sameItem, GamePopType popType, float waitTime, int deathNumber)
    {
        yield return StartCoroutine(LatticePop(thisLattice, isPop, sameItem, popType, true, waitTime, deathNumber, true));
    }

    /// <summary>
    /// Pops a cell's stack from the top down, each layer awaited. Cells holding a special-trigger
    /// item react only to SpecialTriggerPop. Bomb and line sweeps stop at a prop with isPropsCanPop
    /// false. An isHightNullToDeath item stops every pop except its own type. A layer with
    /// isStopPop protects the layers below it. With isPop set, neighbouring sidePop items are
    /// popped as well.
    /// </summary>
    IEnumerator LatticePop(Lattice thisLattice, bool isPop, Item sameItem, GamePopType popType, bool isPlayerPop, float waitTime, int deathNumber, bool isDoSpecialEvent)
    {
        bool canPop = true;
        if (Lattice.IsNull (thisLattice))
        {
            canPop = false;
        }
        // Such cells wait for DoSpecialTrigger; any other pop type leaves them as they are.
        if (IsSpecialTriggerLattice(thisLattice) && popType != GamePopType.SpecialTriggerPop)
        {
            canPop = false;
        }
        if (canPop)
        {
            // A popped cell loses any selection or hint state first.
            SetLatticeItemStatus(thisLattice, ItemGaingType.CancelSelect);
            // Counting i downward stays valid when the top layer is removed during its own pop.
            for (int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
            {
                Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(i);
                if (thisLayer != null)
                {
                    if (thisLayer.layerObject != null)
                    {
                        UI_ItemUI thisItemUI = thisLayer.layerObject.GetComponent<UI_ItemUI>();
                        // This stops the whole stack, so layers below a prop that cannot be popped
                        // are shielded too.
                        if ((popType == GamePopType.Bomb || popType == GamePopType.HorizontalPop || popType == GamePopType.VerticalPop) && !thisItemUI.isPropsCanPop)
                        {
                            break;
                        }
                        // These items shield the stack until the pop type named by their
                        // specificPopType arrives.
                        if (thisItemUI.item.isHightNullToDeath && popType != thisItemUI.item.specificPopType.itemGamePopType)
                        {
                            break;
                        }
                        yield return StartCoroutine(LatticeLayerToPop(thisLattice, thisLayer, sameItem, popType, isPlayerPop, waitTime, deathNumber, isDoSpecialEvent));
                        // After a stopping layer is popped, the layers under it stay for a later
                        // pop.
                        if (thisItemUI.isStopPop)
                        {
                            break;
                        }
                    }
                }
            }
            // Only player-style pops (isPop true) damage neighbouring sidePop items.
            if (isPop)
            {
                LatticePopSide(thisLattice);
            }
            // Frees the cell from match-group membership whether or not any layer died.
            thisLattice.isInPopCompose = false;
        }
    }

    /// <summary>
    /// Shortcut for a player layer pop with default timing and special events enabled.
    /// </summary>
    IEnumerator LatticeLayerToPop(Lattice thisLattice, Lattice.LatticeLayer thisLatticeLayer, Item sameItem, GamePopType popType)
    {
        yield return StartCoroutine(LatticeLayerToPop(thisLattice, thisLatticeLayer, sameItem, popType, true, 0.0f, 0, true));
    }

    /// <summary>
    /// Pops one layer. DropProps are refused except on collecting cells. When ToDie returns true,
    /// the layer dies by its type: plain, drop and obstacle items die directly, and props run their
    /// effect. onItemPop is raised whether or not it died, and popped Deful items are recorded as
    /// lastPopItem.
    /// </summary>
    IEnumerator LatticeLayerToPop(Lattice thisLattice, Lattice.LatticeLayer thisLatticeLayer, Item sameItem, GamePopType popType, bool isPlayerPop, float waitTime, int deathNumber, bool isDoSpecialEvent)
    {
        bool canPop = true;
        UI_ItemUI thisItemUI = thisLatticeLayer.layerObject.GetComponent<UI_ItemUI>();
        // Keeps DropProps from being destroyed by ordinary pops before they reach a collecting
        // cell.
        if (thisItemUI.itemType == ItemType.DropProps && !thisLattice.isGetDropItemLattice)
        {
            canPop = false;
        }
        if (thisItemUI != null && canPop)
        {
            // ToDie decides whether this hit goes on to the death handling below.
            if (thisItemUI.ToDie())
            {
                // A last-life item leaves the stack at once, so the cell reads as empty while its
                // death animation plays.
                if (thisItemUI.life == 1)
                {
                    thisLattice.RemoveDefulLayer(thisLatticeLayer);
                }
                // PopProps items run their effect through PopPropsToPop, which also calls
                // LatticeLayerDie for them.
                switch (thisItemUI.itemType)
                {
                    case ItemType.Deful:
                    case ItemType.DropProps:
                    case ItemType.Obstacle:
                        yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLatticeLayer, isPlayerPop, waitTime, deathNumber, isDoSpecialEvent));
                        break;
                    case ItemType.PopProps:
                        yield return StartCoroutine(PopPropsToPop(thisLattice, thisLatticeLayer, thisItemUI, sameItem, popType, isPlayerPop));
                        break;
                }
            }
            // Raised with the item's current itemCount on every accepted hit, not only on deaths.
            if (onItemPop != null)
            {
                onItemPop(thisItemUI, thisItemUI.itemCount);
            }
            // Only Deful items update lastPopItem, which SamePop fallbacks and ClearSurplusStep
            // read.
            if (thisItemUI.itemType == ItemType.Deful)
            {
                _lastPopItem = thisItemUI.item;
            }
        }
    }

    /// <summary>
    /// Runs a prop's effect, at most 5 passes. A line prop caught by a sweep in its own direction
    /// turns perpendicular and loops, so it clears across the sweep instead of repeating it. Bombs
    /// clear a 3x3 square, SamePop clears every cell with sameItem, and Line props just die.
    /// </summary>
    IEnumerator PopPropsToPop(Lattice thisLattice, Lattice.LatticeLayer thisLatticeLayer, UI_ItemUI popItem, Item sameItem, GamePopType popType, bool isPlayerPop)
    {
        float waitTime = 0.0f;
        int deathNumber = 0;
        PopPropsType toPopItemType = popItem.popPropsType;
        // Caps the loop at 5 passes, so repeated direction changes cannot run forever.
        int whileCount = 0;
        while(true)
        {
            bool end = false;
            switch (toPopItemType)
            {
                // A Line prop has no area effect here; its effect is the traced line.
                case PopPropsType.Line:
                    yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLatticeLayer, isPlayerPop, waitTime, deathNumber, true));
                    end = true;
                    break;
                // Example: a horizontal prop hit by another prop's row sweep (popType
                // HorizontalPop) becomes vertical. On the next pass it clears its own column,
                // since popType is not VerticalPop.
                case PopPropsType.HorizontalPop:
                    yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLatticeLayer, isPlayerPop, waitTime, deathNumber, true));
                    // The prop's layer takes its hit before the effect runs.
                    if (popType == GamePopType.HorizontalPop)
                    {
                        toPopItemType = PopPropsType.VerticalPop;
                        popItem.popPropsType = toPopItemType;
                    }
                    else
                    {

                        // Every other cell in the row is popped in order, each awaited, with the
                        // HorizontalPop type.
                        for (int x = 0; x < latticeMatrix.xCount; x ++)
                        {
                            Lattice thisHorLattice = latticeMatrix.GetLattice(x, thisLattice.y);
                            if (!Lattice.IsNull(thisHorLattice) && thisHorLattice != thisLattice)
                            {
                                yield return StartCoroutine(LatticePop(thisHorLattice, false, sameItem, GamePopType.HorizontalPop));
                            }
                        }
                        onGameScoreChange(popItem.item.score);
                        onShowGameScoreHUD(popItem.item.score, GetLatticeLocalPosition(thisLattice));
                        end = true;
                    }
                    break;
                // Mirrors the horizontal case along the column.
                case PopPropsType.VerticalPop:
                    yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLatticeLayer, isPlayerPop, waitTime, deathNumber, true));
                    if (popType == GamePopType.VerticalPop)
                    {
                        toPopItemType = PopPropsType.HorizontalPop;
                        popItem.popPropsType = toPopItemType;
                    }
                    else
                    {
                        for (int y = 0; y < latticeMatrix.yCount; y ++)
                        {
                            Lattice thisVerLattice = latticeMatrix.GetLattice(thisLattice.x, y);
                            if (!Lattice.IsNull(thisVerLattice) && thisVerLattice != thisLattice)
                            {
                                yield return StartCoroutine(LatticePop(thisVerLattice, false, sameItem, GamePopType.VerticalPop));
                            }
                        }
                        onGameScoreChange(popItem.item.score);
                        onShowGameScoreHUD(popItem.item.score, GetLatticeLocalPosition(thisLattice));
                        end = true;
                    }
                    break;
                // Both bomb types clear GetRangeLattices(cell, 2), the 3x3 square centred on the
                // bomb, with the Bomb pop type.
                case PopPropsType.Bomb:
                case PopPropsType.HightScoreBomb:
                    yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLatticeLayer, isPlayerPop, waitTime, deathNumber, true));
                    // Flags the bomb for DoSpecialTrigger, which pops it again with
                    // SpecialTriggerPop if it is still on the board.
                    popItem.isSpecialTrigger = true;
                    // Range 2 covers centre ±1, so a bomb at (4,4) covers x and y from 3 to 5, its
                    // own cell included.
                    List<Lattice> getRangeLattices = GetRangeLattices(thisLattice, 2);
                    for (int i = 0; i < getRangeLattices.Count; i ++)
                    {
                        Lattice thisRangeLattice = getRangeLattices[i];
                        if (!Lattice.IsNull(thisRangeLattice))
                        {
                            yield return StartCoroutine(LatticePop(thisRangeLattice, false, sameItem, GamePopType.Bomb));
                        }
                    }
                    if (!popItem.isSpecialTrigger)
                    {
                        SetLatticeItemStatus(thisLattice, ItemGaingType.IsSpecialTrigger);
                    }
                    // Nearby items are pushed away from the blast.
                    AddForceToLattice(thisLattice);
                    onGameScoreChange(popItem.item.score);
                    onShowGameScoreHUD(popItem.item.score, GetLatticeLocalPosition(thisLattice));
                    end = true;
                    break;
                // Every other cell whose topmost Deful item equals sameItem is collected, and all
                // other item cells are dimmed. After the particle flight and highlight, plain
                // cells pop one by one. The SamePop dies next, then the collected cells holding
                // props pop. With no match it just dies.
                case PopPropsType.SamePop:
                    List<Lattice> thisSameLattice = new List<Lattice>();
                    List<Lattice> havePropItemLattice = new List<Lattice>();
                    List<Vector3> targetPositions = new List<Vector3>();
                    int sameCount = 0;
                    for (int y = 0; y < latticeMatrix.yCount; y ++)
                    {
                        for (int x = 0; x < latticeMatrix.xCount; x ++)
                        {
                            Lattice thisSamePopLattice = latticeMatrix.GetLattice(x, y);
                            if (!Lattice.IsNull(thisSamePopLattice))
                            {
                                Lattice.LatticeLayer thisSamePopDefulLayer = GetDefulItemUILayerFromLattice(thisSamePopLattice);
                                if (thisSamePopDefulLayer != null)
                                {
                                    // A null sameItem matches nothing, so the prop only dies.
                                    if (sameItem == thisSamePopDefulLayer.layerObject.GetComponent<UI_ItemUI>().item && thisSamePopLattice != thisLattice)
                                    {
                                        thisSameLattice.Add(thisSamePopLattice);
                                        targetPositions.Add(itemRoot.transform.TransformPoint(GetLatticeLocalPosition(thisSamePopLattice)));
                                        sameCount++;
                                    }
                                    else
                                    {
                                        // Dimming lasts until ClearHighlightLattice at the end of
                                        // this case.
                                        SetLatticeAlpha(thisSamePopLattice, 0.4f);
                                    }
                                }
                            }
                        }
                    }
                    // With no matching cells there is no particle flight, no wait and no score.
                    if (thisSameLattice.Count > 0)
                    {
                        FllowParticles.inter.Spawn(itemRoot.transform.TransformPoint(GetLatticeLocalPosition(thisLattice)), targetPositions);
                        yield return new WaitForSeconds(1.0f);
                        for (int i = 0; i < thisSameLattice.Count; i++)
                        {
                            SetLatticeItemStatus(thisSameLattice[i], ItemGaingType.OnHighlight);
                        }
                        yield return new WaitForSeconds(0.6f);
                        // Plain cells pop now, 0.04 seconds apart; cells with props wait until
                        // after the SamePop has died.
                        for (int i = 0; i < thisSameLattice.Count; i++)
                        {
                            Lattice thisToPopLattice = thisSameLattice[i];
                            Lattice.LatticeLayer thisPropLayer = GetPropsLayerFromLattice(thisToPopLattice);
                            if (thisPropLayer == null)
                            {
                                yield return StartCoroutine(LatticePop(thisSameLattice[i], true, sameItem, GamePopType.SamePop));
                                yield return new WaitForSeconds(0.04f);
                            }
                            else
                            {
                                havePropItemLattice.Add(thisToPopLattice);
                            }
                        }
                        // Score = prop item score × matched cells, e.g. 40 × 12 = 480.
                        onGameScoreChange(popItem.item.score * sameCount);
                        onShowGameScoreHUD(popItem.item.score * sameCount, GetLatticeLocalPosition(thisLattice));
                    }
                    // The SamePop's own layer dies before the prop cells pop, so their effects
                    // cannot reach it again.
                    yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLatticeLayer, isPlayerPop, waitTime, deathNumber, true));
                    for (int i = 0; i < havePropItemLattice.Count; i ++)
                    {
                        yield return StartCoroutine(LatticePop(havePropItemLattice[i], true, sameItem, GamePopType.SamePop));
                        yield return new WaitForSeconds(0.1f);
                    }
                    ClearHighlightLattice();
                    end = true;
                    break;
            }
            // Counts passes; only the line-prop direction change runs more than one.
            whileCount++;
            if (end || whileCount >= 5)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Shortcut for a player death with no delay and special events enabled.
    /// </summary>
    IEnumerator LatticeLayerDie(Lattice thisLattice, Lattice.LatticeLayer thisLatticeLayer)
    {
        yield return StartCoroutine(LatticeLayerDie(thisLattice, thisLatticeLayer, true, 0.0f, 0, true));
    }


    /// <summary>
    /// Takes one life from the layer's item. At zero it is tracked as dying and taken out of its
    /// cell. With isDoSpecialEvent set, it runs the immediate part of its death events from the
    /// player or self list. It then plays DefulDeath with the given delay, order number and death
    /// type, whether the item survived or not.
    /// </summary>
    IEnumerator LatticeLayerDie(Lattice thisLattice, Lattice.LatticeLayer thisLatticeLayer, bool isPlayerPop, float waitTime, int deathNumber, bool isDoSpecialEvent)
    {
        UI_ItemUI thisItemUI = thisLatticeLayer.layerObject.GetComponent<UI_ItemUI>();
        // A multi-life item survives until this brings its life to zero or below.
        thisItemUI.life--;
        ItemDeathType deathType = ItemDeathType.PlayerToDeath;
        // Only a fatal hit changes bookkeeping; a non-fatal hit still plays the death status
        // below.
        if (thisItemUI.life <= 0)
        {
            // MoveAllItem will not leave its status until this item is hidden.
            if (!curDeathingItem.Contains (thisItemUI))
            {
                curDeathingItem.Add(thisItemUI);
            }
            // LatticeLayerToPop may already have removed the layer, so it is checked first.
            if (thisLattice.Contains(thisLatticeLayer))
            {
                thisLattice.RemoveDefulLayer(thisLatticeLayer);
            }
            // Which list runs depends on isPlayerPop: player kills use onPlayerDeathSpecialEvent,
            // and all other deaths use onSelfDeathSpecialEvent with deathType SelfToDeath.
            if (isDoSpecialEvent)
            {
                if (isPlayerPop)
                {
                    for (int i = 0; i < thisItemUI.onPlayerDeathSpecialEvent.Count; i++)
                    {
                        yield return StartCoroutine(SetDeathSpecialEvent(thisItemUI.onPlayerDeathSpecialEvent[i], thisItemUI));
                    }
                }
                else
                {
                    for (int i = 0; i < thisItemUI.onSelfDeathSpecialEvent.Count; i++)
                    {
                        yield return StartCoroutine(SetDeathSpecialEvent(thisItemUI.onSelfDeathSpecialEvent[i], thisItemUI));
                    }
                    deathType = ItemDeathType.SelfToDeath;
                }
            }
            // Stored on the item; DoDeathSpecialEvent reads it later, when the death is reported
            // through onItemDie.
            thisItemUI.isDoSpecialEvent = isDoSpecialEvent;
        }

        // The delay and number set the timing of the death animation; ToDeath passes the group
        // index k here.
        thisItemUI.SetGamingType(ItemGaingType.DefulDeath, waitTime, deathNumber, deathType);
    }

    /// <summary>
    /// Side-pops the four neighbours in Up, Right, Down, Left order.
    /// </summary>
    void LatticePopSide(Lattice thisLattice)
    {
        Lattice UpLattice = latticeMatrix.GetLattice(thisLattice.x, thisLattice.y, LatticeMatrixDirection.Up);
        SidePop(UpLattice);

        Lattice RightLattice = latticeMatrix.GetLattice(thisLattice.x, thisLattice.y, LatticeMatrixDirection.Right);
        SidePop(RightLattice);

        Lattice DownLattice = latticeMatrix.GetLattice(thisLattice.x, thisLattice.y, LatticeMatrixDirection.Down);
        SidePop(DownLattice);

        Lattice LeftLattice = latticeMatrix.GetLattice(thisLattice.x, thisLattice.y, LatticeMatrixDirection.Left);
        SidePop(LeftLattice);
    }

    /// <summary>
    /// If any layer of the neighbour has sidePop, the cell is popped once with the SidePop type,
    /// without waiting.
    /// </summary>
    void SidePop(Lattice thisLattice)
    {
        if (!Lattice.IsNull(thisLattice))
        {
            for (int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
            {
                Lattice.LatticeLayer sideLayer = thisLattice.GetDefulLayer(i);
                UI_ItemUI sideItemUI = sideLayer.layerObject.GetComponent<UI_ItemUI>();
                // Breaks after the first sidePop layer, so a cell is popped at most once however
                // many such layers it has.
                if (sideItemUI.sidePop)
                {
                    StartCoroutine(LatticePop(thisLattice, false, null, GamePopType.SidePop, true, 0.0f, 0, true));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The part of a death event that acts at the moment of death. ReplacedItems and AddStep send
    /// the dying item toward their UI anchor. SelfSwitchItem puts the event's item into the cell
    /// where the dying item stands.
    /// </summary>
    IEnumerator SetDeathSpecialEvent(Item.SpecialEventSetting specialEvent, UI_ItemUI doItemUI)
    {
        if (doItemUI.isDoSpecialEvent)
        {
            switch (specialEvent.eventType)
            {
                // The replacement itself is queued later, by DoDeathSpecialEvent.
                case ItemSpecialEventType.ReplacedItems:
                    doItemUI.toDeathTransform = gamingData.replacedItemsTransform;
                    break;
                case ItemSpecialEventType.AroundSpawnNewItem:
                    break;
                // The cell is found from the item's local position, which works because items sit
                // on the itemSize grid.
                case ItemSpecialEventType.SelfSwitchItem:
                    Lattice thisLattice = GetLatticeFromPosition(doItemUI.transform.localPosition.x, doItemUI.transform.localPosition.y);
                    Lattice.LatticeLayer newLayer = GetLatticeLayer(specialEvent.item);
                    newLayer.layerObject.transform.localPosition = doItemUI.transform.localPosition;
                    thisLattice.AddDefulLayer(newLayer);
                    break;
                case ItemSpecialEventType.DoGameOver:
                    break;
                // The extra steps are added later by DoDeathSpecialEvent, through
                // onGameStepChange.
                case ItemSpecialEventType.AddStep:
                    doItemUI.toDeathTransform = gamingData.stepUITransform;
                    break;
            }
        }
        // A zero-second wait keeps this a coroutine the callers can await; it resumes after a
        // frame.
        yield return new WaitForSeconds(0.0f);
    }
    #endregion

    /// <summary>
    /// The part of a death event that runs once onItemDie reports the death. ReplacedItems is
    /// queued for the next Gaming entry, and AddStep adds its count to the steps.
    /// </summary>
    IEnumerator DoDeathSpecialEvent(Item.SpecialEventSetting specialEvent, UI_ItemUI doItemUI)
    {
        if (doItemUI.isDoSpecialEvent)
        {
            switch (specialEvent.eventType)
            {
                // The queued event comes from NewSpecialEvent and records which item triggered it.
                // DoReplacedItem later changes its count.
                case ItemSpecialEventType.ReplacedItems:
                    Item.SpecialEventSetting newEvent = specialEvent.NewSpecialEvent();
                    newEvent.doEventItem = doItemUI.item;
                    replacedItemsSpecialEvents.Add(newEvent);
                    break;
                case ItemSpecialEventType.AroundSpawnNewItem:
                    break;
                case ItemSpecialEventType.SelfSwitchItem:
                    break;
                case ItemSpecialEventType.DoGameOver:
                    break;
                // A positive count also marks the step changed through onGameStepChangeEvent.
                case ItemSpecialEventType.AddStep:
                    onGameStepChange(specialEvent.count);
                    break;
            }
        }
        yield return new WaitForSeconds(0.0f);
    }

    #region Lattice Position
    /// <summary>
    /// UnityWorldPosition
    /// </summary>
    public Vector3 GetLatticeWorldPosition(Lattice thisLattice)
    {
        return GetLatticeWorldPosition(thisLattice.x, thisLattice.y);
    }

    /// <summary>
    /// Converts a cell position to world space through itemRoot, the parent of all items.
    /// </summary>
    public Vector3 GetLatticeWorldPosition(int x, int y)
    {
        return itemRoot.transform.TransformPoint(GetLatticeLocalPosition(x, y));
    }

    public Vector3 GetLatticeLocalPosition(Lattice thisLattice)
    {
        return GetLatticeLocalPosition(thisLattice.x, thisLattice.y);
    }

    /// <summary>
    /// The cell's bottom-left point in itemRoot space: (x*itemSize, y*itemSize, 0).
    /// </summary>
    public Vector3 GetLatticeLocalPosition(int x, int y)
    {
        return new Vector3(x * itemSize, y * itemSize, 0);
    }

    /// <summary>
    /// Centre of an item width×height cells in size whose corner cell is (x,y). Example: 2×2 at
    /// (3,1) gives (384+64, 128+64) = (448,192). A 1×1 item stays at its cell position.
    /// </summary>
    public Vector3 GetLatticeLocalPosition(int x, int y, int width, int height)
    {
        Vector3 sourcePos = GetLatticeLocalPosition(x, y);
        sourcePos = new Vector3(sourcePos.x + (width - 1) * itemSize * 0.5f, sourcePos.y + (height - 1) * itemSize * 0.5f);
        return sourcePos;
    }
    #endregion

    /// <summary>
    /// Stores the next status, enters MoveAllItem and starts every item that needs to move. The
    /// selected cell moves with type None, the touched cell with Switch and all others with Drop.
    /// MoveAllItem then waits for all of them.
    /// </summary>
    void SetAllItemPosition(GameStatus nextStatus)
    {
        // MoveAllItem reads this once both of its lists are empty.
        movedGameStatus = nextStatus;
        // Set before the item list is filled. If no item needs to move, MoveAllItem finds empty
        // lists next frame and moves on at once.
        SetGameStatus(GameStatus.MoveAllItem);
        float waitTime = 0.0f;
        int curMoveNumber = 0;
        for (int i = 0; i < gameLevel.yCount; i ++)
        {
            for(int k = 0; k < gameLevel.xCount; k ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(k, i);
                if (!Lattice.IsNull(thisLattice))
                {
                    for (int q = 0; q < thisLattice.defulLayerCount; q ++)
                    {
                        if (thisLattice.GetDefulLayer(q).layerObject != null)
                        {
                            UI_ItemUI thisItemUI = thisLattice.GetDefulLayer(q).layerObject.GetComponent<UI_ItemUI>();
                            // Only items whose needMove is set are started and tracked.
                            if (thisItemUI.needMove)
                            {
                                if (i > curMoveNumber)
                                {
                                    curMoveNumber = i;
                                    waitTime += 0.04f;
                                }
                                // The swapped cells get their own movement types, so a swap
                                // animates differently from a fall.
                                if (thisLattice == curSelectLattice)
                                {
                                    thisItemUI.StartMove(0, ItemMoveType.None);
                                    
                                }
                                else if (thisLattice == curTouchLattice)
                                {
                                    thisItemUI.StartMove(0, ItemMoveType.Switch);
                                }
                                else
                                {
                                    thisItemUI.StartMove(0, ItemMoveType.Drop);
                                }
                                curMoveItem.Add(thisItemUI);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the cell's droppable top run to cell (x,y)'s position, stopping at the first
    /// non-droppable layer.
    /// </summary>
    void SetLatticeObjectsPosition(Lattice thisLattice, int x, int y, bool instantly)
    {
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i--)
        {
            UI_ItemUI thisUI = thisLattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>();
            if (thisUI.item.isDrop)
            {
                Vector3 thisLatticePos = GetLatticeLocalPosition(x, y);
                thisUI.SetPos(thisLatticePos.x, thisLatticePos.y, instantly);
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Finds the connected run of equal Deful items from a cell, excluding nothing, with isQuartet
    /// false.
    /// </summary>
    List<Lattice> GetSameLatticesInSide(Lattice thisLattice)
    {
        return GetSameLatticesInSide(thisLattice, new List<Lattice>(), false);
    }

    List<Lattice> GetSameLatticesInSide(Lattice thisLattice, List<Lattice> excludeLattice)
    {
        return GetSameLatticesInSide(thisLattice, excludeLattice, false);
    }
    //isQuartet
    List<Lattice> GetSameLatticesInSide(Lattice thisLattice, List<Lattice> excludeLattice, bool isQuartet)
    {
        // Without a Deful item there is nothing to match against.
        if (GetDefulItemUILayerFromLattice(thisLattice) == null)
        {
            return new List<Lattice>();
        }
        List<Lattice> totalList = new List<Lattice>();
        List<Lattice> thisSameLattices = new List<Lattice>();
        thisSameLattices.Add(thisLattice);
        // The list grows while it is walked, so each added cell is expanded in turn until no new
        // cells are found.
        for (int i = 0; i < thisSameLattices.Count; i++)
        {
            List<Lattice> sideLatticeList = latticeMatrix.GetSideLattice(thisSameLattices[i].x, thisSameLattices[i].y, isQuartet);

            for (int k = 0; k < sideLatticeList.Count; k++)
            {
                if (IsSameDefulItemLattice(thisSameLattices[i], sideLatticeList[k]) && !thisSameLattices.Contains(sideLatticeList[k]) && !totalList.Contains(sideLatticeList[k]) && !excludeLattice.Contains(sideLatticeList[k]))
                {
                    thisSameLattices.Add(sideLatticeList[k]);
                }
            }
        }
        // Copies the result without duplicates.
        for (int i = 0; i < thisSameLattices.Count; i ++)
        {
            if (!totalList.Contains(thisSameLattices[i]))
            {
                totalList.Add(thisSameLattices[i]);
            }
        }

        return totalList;
    }

    /// <summary>
    /// Asks GamingData for the next item to load, of any type, and builds its layer.
    /// </summary>
    Lattice.LatticeLayer GetLatticeLayerInGameLevel()
    {
        GameLevel.LevelLoadItem canLoadItem = gamingData.GetCanLoadItemInfo();
        return GetLatticeLayer(canLoadItem.loadItem, canLoadItem.itemSpawnInfo);
    }

    /// <summary>
    /// The same, but limited to the given item type.
    /// </summary>
    Lattice.LatticeLayer GetLatticeLayerInGameLevel(ItemType itemType)
    {
        GameLevel.LevelLoadItem canLoadItem = gamingData.GetCanLoadItemInfo(itemType);

        return GetLatticeLayer(canLoadItem.loadItem, canLoadItem.itemSpawnInfo);
    }

    /// <summary>
    /// Builds a layer with no spawn info, playing the spawn animation.
    /// </summary>
    Lattice.LatticeLayer GetLatticeLayer(Item assetItem)
    {
        return GetLatticeLayer(assetItem, null, true);
    }

    Lattice.LatticeLayer GetLatticeLayer(Item assetItem, ItemSpawnInfo layerData)
    {
        return GetLatticeLayer(assetItem, layerData, true);
    }

    Lattice.LatticeLayer GetLatticeLayer(Item assetItem, ItemSpawnInfo layerData, bool isSpawn)
    {
        return GetLatticeLayer(assetItem, layerData, isSpawn, Vector3.zero);
    }

    /// <summary>
    /// Builds a new layer for an item. It takes a UI object from the pool under itemRoot, sets its
    /// item, spawn info and start position, and optionally plays the spawn animation. It raises
    /// onItemLoad, registers death-step items and picks a random expand item when the item has any.
    /// A null item returns null.
    /// </summary>
    Lattice.LatticeLayer GetLatticeLayer(Item assetItem, ItemSpawnInfo layerData, bool isSpawn, Vector3 spawnPosition)
    {
        // A null item creates nothing, and callers must handle the null layer.
        if (assetItem == null)
        {
            return null;
        }
        Lattice.LatticeLayer latticeLayer = new Lattice.LatticeLayer();
        latticeLayer.itemSpawnInfo.Copy(layerData);
        // Objects come from ItemObjectMangerPool instead of being created, and go back through
        // HideObject.
        UI_ItemUI newItemUI = ItemObjectMangerPool.inter.AddChild(itemRoot, itemUI);
        newItemUI.SetItem(assetItem, layerData);
        newItemUI.SetPosition(spawnPosition);
        latticeLayer.layerObject = newItemUI.gameObject;
        
        // A false isSpawn skips the appear animation.
        if (isSpawn)
        {
            newItemUI.Spawn();
        }
        if (onItemLoad != null)
        {
            onItemLoad(assetItem);
        }
        // Registered once, so the step countdown in onGameStatusChangeEvent decrements it once per
        // step.
        if (assetItem.isDeathStep && !haveDeathStepItem.Contains(newItemUI))
        {
            haveDeathStepItem.Add(newItemUI);
        }
        // Items with expand pop-compose items pick one at random from the items GamingData can
        // load.
        if (assetItem.expandPopComposeItemCount > 0)
        {
            newItemUI.RandomSetExpandPopComposeItem(gamingData.GetAllCanLoadItem());
        }
        return latticeLayer;
    }

    /// <summary>
    /// Copies the pattern-sized window of the board whose bottom-left is (xPos,yPos). Cells past
    /// the board edge are whatever latticeMatrix.GetLattice returns for them.
    /// </summary>
    LatticeMatrix GetComposeMatrix(int xPos, int yPos, POPComposeSetting.POPCompose compose)
    {
        LatticeMatrix newMatrix = new LatticeMatrix();
        newMatrix.CreateLattices(compose.xCount, compose.yCount);
        for (int x = 0; x < newMatrix.xCount; x++)
        {
            for (int y = 0; y < newMatrix.yCount; y++)
            {
                // The window holds references to the board's cells, so marks set through it also
                // apply on the board.
                newMatrix.SetLattice(x, y, latticeMatrix.GetLattice(xPos + x, yPos + y));
            }
        }
        return newMatrix;
    }
    /// <summary>
    /// Tests whether a window matches a pattern. Every cell in the pattern shape must exist, be
    /// unclaimed and hold a full item that can pop. Every later item must match the first under
    /// IsSameComposeItem. The first full item decides popItem. Any failure gives null.
    /// </summary>
    PopLatticeList GetPopLatticeList(LatticeMatrix matrix, POPComposeSetting.POPCompose compose)
    {
        PopLatticeList newPopLattice = new PopLatticeList();
        for (int x = 0; x < compose.xCount; x++)
        {
            for (int y = 0; y < compose.yCount; y++)
            {
                Lattice composeLattice = compose.GetLattice(x, y);
                // Cells outside the pattern shape are not checked.
                if (!composeLattice.isNull)
                {
                    Lattice matrixLattice = matrix.GetLattice(x, y);
                    // A missing or already claimed cell fails the whole window.
                    if (!Lattice.IsNull(matrixLattice) && !matrixLattice.isInPopCompose)
                    {
                        UI_ItemUI fullItemUI = GetFirstFullItemFromLattice(matrixLattice);
                        if (fullItemUI != null)
                        {
                            if (fullItemUI.isPop)
                            {
                                // The first pattern cell decides what the group is made of.
                                if (newPopLattice.latticeCount == 0)
                                {
                                    newPopLattice.AddLattice(matrixLattice);
                                    if (fullItemUI.item.expandPopComposeItemCount > 0)
                                    {
                                        // An AssignItem or RandomAssign expand item makes the
                                        // group's item the item's current expand item; AllContain
                                        // leaves popItem unset.
                                        switch (fullItemUI.item.getExpandPopComposeItem.expandType)
                                        {
                                            case ExpandPopComposeItem.AllContain:
                                                break;
                                            case ExpandPopComposeItem.AssignItem:
                                            case ExpandPopComposeItem.RandomAssign:
                                                newPopLattice.popItem = fullItemUI.getExpandPopComposeItem.curExpandItem;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        newPopLattice.popItem = fullItemUI.item;
                                    }

                                }
                                else
                                {
                                    // Later cells must match popItem directly or through their own
                                    // expand items.
                                    if (IsSameComposeItem(fullItemUI, newPopLattice.popItem))
                                    {
                                        newPopLattice.AddLattice(matrixLattice);
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
        Debug.LogWarning("Is Pop Compose!");
        // The pattern is attached so PopCompose knows the compose type, score and compose item.
        newPopLattice.popCompose = compose;
        return newPopLattice;
    }

    /// <summary>
    /// Returns the topmost layer whose item is of type Deful, or null. The null test here is C#'s,
    /// not Lattice.IsNull.
    /// </summary>
    Lattice.LatticeLayer GetDefulItemUILayerFromLattice(Lattice thisLattice)
    {
        if (thisLattice == null)
        {
            return null;
        }
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i --)
        {
            if (thisLattice.GetDefulLayer(i).layerObject != null && thisLattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>().item.itemType == ItemType.Deful)
            {
                return thisLattice.GetDefulLayer(i);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the topmost PopProps layer, or null.
    /// </summary>
    Lattice.LatticeLayer GetPropsLayerFromLattice(Lattice thisLattice)
    {
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i --)
        {
            Lattice.LatticeLayer getLayer = thisLattice.GetDefulLayer(i);
            if (getLayer.layerObject != null)
            {
                if (getLayer.layerObject.GetComponent<UI_ItemUI>().item.itemType == ItemType.PopProps)
                {
                    return getLayer;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the topmost UI item marked isFull, or null for a missing, empty or non-full cell.
    /// </summary>
    UI_ItemUI GetFirstFullItemFromLattice(Lattice thisLattice)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return null;
        }
        if (thisLattice.defulLayerCount <= 0)
        {
            return null;
        }
        for (int i = thisLattice.defulLayerCount - 1; i >= 0; i --)
        {
            Lattice.LatticeLayer getLayer = thisLattice.GetDefulLayer(i);
            if (getLayer.layerObject != null)
            {
                UI_ItemUI thisItemUI = getLayer.layerObject.GetComponent<UI_ItemUI>();
                if (thisItemUI.isFull)
                {
                    return thisItemUI;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the lowest layer whose item has isHightNullToDeath set; the search runs bottom-up.
    /// </summary>
    Lattice.LatticeLayer GetHaveHightNullToDeathLayer(Lattice thisLattice)
    {
        for(int i = 0; i < thisLattice.defulLayerCount; i ++)
        {
            UI_ItemUI thisItemUI = thisLattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>();
            if (thisItemUI.item.isHightNullToDeath)
            {
                return thisLattice.GetDefulLayer(i);
            }
        }
        return null;
    }

    /// <summary>
    /// Picks uniformly among cells whose only layer is a Deful item.
    /// </summary>
    public Lattice GetRandomDefulLattice()
    {
        List<Lattice> defulLattice = new List<Lattice>();
        for (int x = 0; x < latticeMatrix.xCount; x ++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                if (thisLattice.defulLayerCount == 1 && GetDefulItemUILayerFromLattice(thisLattice) != null)
                {
                    defulLattice.Add(thisLattice);
                }
            }
        }
        return defulLattice[UnityEngine.Random.Range(0, defulLattice.Count)];
    }

    /// <summary>
    /// Returns the existing cells in a square of side 2*range-1 around the centre, centre included.
    /// Range 2 gives 3x3 and range 3 gives 5x5.
    /// </summary>
    public List<Lattice> GetRangeLattices(Lattice centerLattice, int range)
    {
        List<Lattice> lattices = new List<Lattice>();
        // Bounds are centre-range+1 inclusive to centre+range exclusive; cells off the board or
        // missing are skipped.
        for (int i = centerLattice.y - range + 1; i < centerLattice.y + range; i ++)
        {
            for (int k = centerLattice.x - range + 1; k < centerLattice.x + range; k ++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(k, i);
                if (!Lattice.IsNull(thisLattice))
                {
                    lattices.Add(thisLattice);
                }
            }
        }
        return lattices;
    }

    /// <summary>
    /// Clears isInPopCompose on every grouped cell before dropping the groups, so the next match
    /// check starts with nothing claimed.
    /// </summary>
    void ClearPopCompose()
    {
        for (int i = 0; i < popLatticeLists.Count; i++)
        {
            PopLatticeList thisPopLatticeList = popLatticeLists[i];
            for (int k = 0; k < thisPopLatticeList.latticeCount; k++)
            {
                Lattice thisLattice = thisPopLatticeList.GetLattice(k);
                thisLattice.isInPopCompose = false;
            }
        }
        popLatticeLists.Clear();
    }

    /// <summary>
    /// Clears the moved flag on every cell; DropLatticeToLattice and SwitchLattice set it again for
    /// cells that move.
    /// </summary>
    void ClearAllDroping()
    {
        for (int x = 0; x < latticeMatrix.xCount; x++)
        {
            for (int y = 0; y < latticeMatrix.yCount; y++)
            {
                Lattice thisLattice = latticeMatrix.GetLattice(x, y);
                thisLattice.isDroping = false;
            }
        }
    }

    /// <summary>
    /// Stops the movement of every tracked item that still needs to move; it does not empty the
    /// list.
    /// </summary>
    void ClearAllMove()
    {
        for (int i = 0; i < curMoveItem.Count; i ++)
        {
            UI_ItemUI thisItemUI = curMoveItem[i];
            if (thisItemUI.needMove)
            {
                thisItemUI.ClearMove();
            }
        }
    }

    /// <summary>
    /// Always restarts the idle timer. If a hint is showing, its cells get CancelPrompt and the
    /// hint may show again after the next idle period.
    /// </summary>
    void ClearPromptLattice()
    {
        gamingTime = Time.time;
        if (isPromptedLattice)
        {
            if (whetherPopLattice != null)
            {
                for (int i = 0; i < whetherPopLattice.latticeCount; i++)
                {
                    SetLatticeItemStatus(whetherPopLattice.GetLattice(i), ItemGaingType.CancelPrompt);
                }
            }
            isPromptedLattice = false;
        }
    }

    /// <summary>
    /// Passes through to the board: the row's start position and length, used for the band edges in
    /// the line-and-bomb combo.
    /// </summary>
    public LatticeMatrix.LatticeMatrixLength GetMatrixWidth(int yPos)
    {
        return latticeMatrix.GetMatrixWidth(yPos);
    }

    public LatticeMatrix.LatticeMatrixLength GetMatrixHeight(int xPos)
    {
        return latticeMatrix.GetMatrixHeight(xPos);
    }

    /// <summary>
    /// Applies the status to every layer in the cell, bottom to top; a missing cell is ignored.
    /// </summary>
    void SetLatticeItemStatus(Lattice thisLattice, ItemGaingType itemGamingType)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return;
        }
        for (int i = 0; i < thisLattice.defulLayerCount; i++)
        {
            GameObject thisObject = thisLattice.GetDefulLayer(i).layerObject;
            if (thisObject != null)
            {
                UI_ItemUI thisItemUI = thisObject.GetComponent<UI_ItemUI>();
                thisItemUI.SetGamingType(itemGamingType);
            }
        }
    }

    /// <summary>
    /// Sets the alpha of every layer in the cell, bottom to top; a missing cell is ignored.
    /// </summary>
    void SetLatticeAlpha(Lattice thisLattice, float alpha)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return;
        }
        if (thisLattice == null)
        {
            return;
        }
        for (int i = 0; i < thisLattice.defulLayerCount; i++)
        {
            Lattice.LatticeLayer thisLayer = thisLattice.GetDefulLayer(i);
            thisLayer.layerObject.GetComponent<UI_ItemUI>().getItemAlpha.SetAlpha(alpha);
        }
    }

    /// <summary>
    /// Pushes items in the 5x5 square around a cell away from it. Strength is 3 minus the Chebyshev
    /// distance and force is strength² × 30, so the centre gets 270 (with a zero direction), ring
    /// one 120 and ring two 30.
    /// </summary>
    void AddForceToLattice(Lattice thisLattice)
    {
        if (Lattice.IsNull(thisLattice))
        {
            return;
        }
        for (int i = 0; i < 5; i ++)
        {
            for (int k = 0; k < 5; k ++)
            {
                Lattice aroundLattice = latticeMatrix.GetLattice(thisLattice.x - 2 + i, thisLattice.y - 2 + k);
                if (!Lattice.IsNull(aroundLattice))
                {
                    // The largest of the x and y distances, so diagonal cells count as the same
                    // ring.
                    int strength = Mathf.Max (Mathf.Abs(aroundLattice.x - thisLattice.x), Mathf.Abs(aroundLattice.y - thisLattice.y));
                    Vector3 direction = new Vector3(aroundLattice.x - thisLattice.x, aroundLattice.y - thisLattice.y, 0);
                    // Distance 0, 1, 2 gives strength 3, 2, 1.
                    strength = 3 - strength;
                    for (int m = 0; m < aroundLattice.defulLayerCount; m ++)
                    {
                        // Every layer in the cell gets the push, with the strength passed again as
                        // a separate value.
                        aroundLattice.GetDefulLayer(m).layerObject.GetComponent<UI_ItemUI>().AddForce(direction, strength * strength * 30, strength);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A match group: its cells in insertion order without duplicates, the pattern that found it,
    /// and the item it consists of.
    /// </summary>
    public class PopLatticeList
    {
        /// <summary>
        /// Null for hint and fallback groups built in the move checks, which are never popped
        /// through PopCompose.
        /// </summary>
        public POPComposeSetting.POPCompose popCompose;
        public List<Lattice> lattice = new List<Lattice>();
        /// <summary>
        /// Decides which item SamePop and the compose results use; the first matched cell sets it.
        /// </summary>
        public Item popItem = null;

        public int latticeCount
        {
            get
            {
                return lattice.Count;
            }
        }

        public bool Contains(Lattice conLattice)
        {
            if (lattice.Contains(conLattice))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Ignores a cell already present, so each cell appears once.
        /// </summary>
        public void AddLattice(Lattice addLattice)
        {
            if (!lattice.Contains(addLattice))
            {
                lattice.Add(addLattice);
            }
        }

        public void AddRangeLattice(List<Lattice> addLattices)
        {
            for (int i = 0; i < addLattices.Count; i++)
            {
                AddLattice(addLattices[i]);
            }
        }
        /// <summary>
        /// An index past the end gives null instead of throwing.
        /// </summary>
        public Lattice GetLattice(int index)
        {
            if (index < lattice.Count)
            {
                return lattice[index];
            }
            return null;
        }
        public void Remove(Lattice removeLattice)
        {
            if (lattice.Contains(removeLattice))
            {
                lattice.Remove(removeLattice);
            }
        }
    }

    /// <summary>
    /// One walk in GetComposeExtendLattices: the cell last reached and the direction to keep going.
    /// </summary>
    public class SideLatticesInfo
    {
        public Lattice thisLattice;
        public LatticeMatrixDirection direction;
        public SideLatticesInfo(Lattice addLattice, LatticeMatrixDirection sideDirection)
        {
            thisLattice = addLattice;
            direction = sideDirection;
        }
    }

    /// <summary>
    /// A follow layer drawn at the end of a traced line, with the cell it belongs to so a cancelled
    /// line can send it back.
    /// </summary>
    public class FllowLineItemInfo
    {
        public Lattice startLattice;
        public Lattice.LatticeLayer fllowLayer;
        public FllowLineItemInfo(Lattice thisStartLattice, Lattice.LatticeLayer thisFllowLayer)
        {
            startLattice = thisStartLattice;
            fllowLayer = thisFllowLayer;
        }
    }

    /// <summary>
    /// Counts of each item kind in a pattern window, kept as parallel lists indexed by kind.
    /// lastInLattice holds the last cell seen for each kind, which is the swap cell when that kind
    /// appears once.
    /// </summary>
    public class ComposeItemCountInfo
    {
        public List<Item> items = new List<Item>();
        public List<int> count = new List<int>();
        public List<Lattice> lastInLattice = new List<Lattice>();

        public int getItemKindCount
        {
            get {
                return items.Count;
            }
        }

        /// <summary>
        /// Adds one cell's item. Repeats of a known kind raise its count and replace its last cell;
        /// a new kind is appended.
        /// </summary>
        public void AddItem(UI_ItemUI addItem, Lattice inLattice)
        {
            Item thisItem = addItem.item;
            // An item with an active expand item is counted as that expand item, matching how
            // GetPopLatticeList chooses popItem.
            if (addItem.expandPopComposeItemCount > 0 && addItem.getExpandPopComposeItem.curExpandItem != null)
            {
                thisItem = addItem.getExpandPopComposeItem.curExpandItem;
            }
            if (items.Contains(thisItem))
            {
                int itemIndex = items.IndexOf(thisItem);
                count[itemIndex] += 1;
                lastInLattice[itemIndex] = inLattice;
            }
            else
            {
                items.Add(thisItem);
                count.Add(1);
                lastInLattice.Add(inLattice);
            }
        }
    }
}
