// The game's enums. The first member of each is the value its fields start with.

/// <summary>
/// The board's state. GiftBox shows its box for the states above None up to BuyProps, so those
/// come first.
/// </summary>
public enum GameStatus
{
    None,
    Gaming,
    ChooseUseProps,
    BuyProps,
    Wait,
    LoadingGround,
    LoadingItem,
    StartGame,
    ShowHideLattice,
    ITNDfulItemCount,
    ComputingCompose,
    ComputingPopPropsSwitch,
    PopCompose,
    PopLineLattice,
    DropItem,
    SpecialTrigger,
    WhetherCanGaming,
    RearrangeItem,
    Replaceditem,
    MoveAllItem,
    LevelCompose,
    ClearSurplusStep,
    LevelPass,
    LevelPassClearing,
    LevelLose,
    GameOver
}

public enum GameMode
{
    PopCompose,
    Match_3,
    Line
}

public enum GameLevelType
{
    Deful,
    Diamond,
    Crow
}

public enum GameLevelPassType
{
    Score,
    PopItem,
    PopItemTotal,
    ScoreAndStepRunOut
}

public enum ItemType
{
    Deful,
    PopProps,
    DropProps,
    Obstacle,
    Normal
}

public enum PopPropsType
{
    Line,
    HorizontalPop,
    VerticalPop,
    Bomb,
    HightScoreBomb,
    SamePop
}

public enum DropPropsType
{
}

/// <summary>
/// A tile's state, advanced by UI_ItemUI.Update.
/// </summary>
public enum ItemGaingType
{
    Spawn,
    Static,
    OnClick,
    Clicking,
    OnSelect,
    OnHighlight,
    Highlight,
    Selecting,
    CancelSelect,
    Show,
    Prompt,
    CancelPrompt,
    ToPop,
    DefulDeath,
    PlayDeathAnimation,
    IsDeathOver,
    IsSpecialTrigger,
    LevelCompose,
    LevelComposePlaying
}

public enum ItemDeathType
{
    PlayerToDeath,
    SelfToDeath
}

public enum ItemMoveType
{
    None,
    Drop,
    Switch
}

public enum GamePopType
{
    DefulPop,
    HorizontalPop,
    VerticalPop,
    Bomb,
    SamePop,
    SidePop,
    SpecialTriggerPop,
    DropGet,
    UpperLayerNullToPop
}

public enum LatticeSpawnItemType
{
    DropSpawn,
    DropEndSpawn,
    DropUpLatticeItem
}

/// <summary>
/// Up is y + 1, Down y - 1, Left x - 1, Right x + 1.
/// </summary>
public enum LatticeMatrixDirection
{
    Up,
    Down,
    Left,
    Right
}

public enum LatteceItemType
{
    RandomItem
}

public enum ItemSpecialEventType
{
    ReplacedItems,
    AroundSpawnNewItem,
    SelfSwitchItem,
    DoGameOver,
    AddStep
}

public enum GroundType
{
    Mid
}

public enum ExpandPopComposeItem
{
    AllContain,
    AssignItem,
    RandomAssign
}
