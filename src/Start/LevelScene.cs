using UnityEngine;

/// <summary>
/// The scene "Level", as its scene file held it: the level map with its labels and buttons, the goal popup, the
/// store with its purchase popup, the video rewards, the friends list, the escape panel and the loading cover.
/// </summary>
public static class LevelScene
{
    /// <summary>The map's level icon, a prefab.</summary>
    static UI_GameLevelIcon levelIcon;

    public static void Build()
    {
        // NGUI's root scales the screen's 1920 pixels to 2 world units, the units the map's path is written in.
        GameObject root = StartTool.Child(null, "UI Root");
        root.transform.localScale = Vector3.one * (2f / 1920f);
        LevelSelect(root);
        LevelTarget(root);
        Store(root);
        VideoRewards(root);
        Friends(root);
        StartTool.Add<UI_EscapeQuitUI>(StartTool.Child<UIPanel>(root, "EscapeQuitUI").gameObject);
        StartTool.LoadingCover(root);
    }

    static void LevelSelect(GameObject root)
    {
        UI_GameLevelSelectUI select = StartTool.Child<UI_GameLevelSelectUI>(root, "LevelSelectUI");
        GameObject levelRoot = StartTool.Child<UIPanel>(select.gameObject, "gameLevelRoot").gameObject;
        StartTool.Add<UIScrollView>(levelRoot);
        StartTool.Add<UICenterOnChild>(levelRoot);
        GameObject mapRoot = Group(levelRoot, "mapRoot", "sky");
        GameObject background = StartTool.Child<UITexture>(mapRoot, "background").gameObject;
        // One group's winding path, bottom to top, in world units; every group draws it, one map higher.
        UI_GameLevelLineInfo lineInfo = StartTool.Child<UI_GameLevelLineInfo>(mapRoot, "lineInfo");
        foreach (Vector3 point in new Vector3[] { new Vector3(0, -800, 0), new Vector3(300, -450, 0), new Vector3(-300, -50, 0), new Vector3(300, 350, 0), new Vector3(0, 750, 0) })
        {
            lineInfo.linePoints.Add(root.transform.TransformPoint(point));
        }
        StartTool.Child<LineRenderer>(levelRoot, "lineRenderer").material = new Material();
        StartTool.Wire(StartTool.Child<UI_LevelUI_PlayerIconUI>(levelRoot, "playerIcon"));
        // The bottom bar keeps clear of the banner.
        GameObject bottomBar = Group(select.gameObject, "bottomBar", "storeButton", "inviteButton", "shareButton");
        StartTool.Add<UIMatchAD>(bottomBar);
        SpriteButton(bottomBar, "musicButton");
        SpriteButton(bottomBar, "soundButton");

        select.levelManger = GameAssets.levelManger;
        select.levelIcon = LevelIcon();
        select.gameLevelMapData = new UI_GameLevelSelectUI.GameLevelMapData[select.levelManger.groupCount];
        for (int i = 0; i < select.gameLevelMapData.Length; i++)
        {
            select.gameLevelMapData[i] = new UI_GameLevelSelectUI.GameLevelMapData { lineInfo = lineInfo, background = background, groundID = i };
        }
        StartTool.Wire(select);
    }

    static UI_GameLevelIcon LevelIcon()
    {
        if (levelIcon == null)
        {
            levelIcon = StartTool.Child<UI_GameLevelIcon>(null, "levelIcon");
            levelIcon.thisBoxCollider = StartTool.Add<UIEventListener>(levelIcon.gameObject).GetComponent<BoxCollider>();
            levelIcon.stars = StartTool.Children<UISprite>(StartTool.Child(levelIcon.gameObject, "openObj"), "star", 3);
            StartTool.Wire(levelIcon);
            Player.MarkAsset(levelIcon.gameObject);
        }
        return levelIcon;
    }

    static void LevelTarget(GameObject root)
    {
        UI_GameLevelTargetUI target = StartTool.Child<UI_GameLevelTargetUI>(root, "LevelTargetUI");
        target.tweenPosition = StartTool.Add<TweenPosition>(target.gameObject);
        target.levelStars = StartTool.Children<UISprite>(target.gameObject, "levelStar", 3);
        target.targetIcon = StartTool.Child<UITexture>(StartTool.Child<UIGrid>(target.gameObject, "targetIconRoot").gameObject, "targetIcon");
        StartTool.Add<UIPlaySound>(target.targetIcon.gameObject);
        TweenScale iconScale = StartTool.Add<TweenScale>(target.targetIcon.gameObject);
        iconScale.from = Vector3.zero;
        // Once the popup has slid in, the target icons pop in one after another.
        target.tweenPosition.AddOnFinished(iconScale.ResetToPlay);
        IntoBackground(StartTool.Wire(target).background);
    }

    /// <summary>The store and its purchase popup, which the scene "Game" holds too.</summary>
    public static void Store(GameObject root)
    {
        UI_StoreUI store = StartTool.Child<UI_StoreUI>(root, "StoreUI");
        store.tweenPosition = StartTool.Add<TweenPosition>(store.gameObject);
        store.puzzlePopProps = GameAssets.puzzlePopProps;
        store.goldStoreSetting = GameAssets.goldStoreSetting;
        store.diamondStoreSetting = GameAssets.diamondStoreSetting;
        store.diamondTexture = StartTool.Texture("icon_diamond");
        store.goldTexture = StartTool.Texture("icon_gold");
        store.moneyTexture = StartTool.Texture("icon_money");
        GameObject grid = StartTool.Child(store.gameObject, "goodsUIGrid");
        Group(grid, "watchVideoGetDiamondUI", "watchVideoGetDiamondUI_WatchButton");
        store.goodsObjectUI = StartTool.Wire(StartTool.Child<UI_StoreUI_GoodsObjectUI>(grid, "goodsObjectUI"));
        Group(store.gameObject, "buyEnegyUI", "buyEnegyButton");
        IntoBackground(StartTool.Wire(store).background);

        UI_StoreUI_SuccessfulPurchaseUI purchase = StartTool.Child<UI_StoreUI_SuccessfulPurchaseUI>(root, "SuccessfulPurchaseUI");
        purchase.tweenPosition = StartTool.Add<TweenPosition>(purchase.gameObject);
        Group(purchase.gameObject, "successfulUI", "goodsTexture", "getCount");
        Group(purchase.gameObject, "failedUI", "pailedTexture");
        StartTool.Wire(purchase);
    }

    static void VideoRewards(GameObject root)
    {
        UI_VideoRewardsUI video = StartTool.Child<UI_VideoRewardsUI>(root, "VideoRewardsUI");
        video.tweenPosition = StartTool.Add<TweenPosition>(video.gameObject);
        Group(video.gameObject, "defulUI", "timeLabel", "watchButton", "goToStoreButton");
        IntoBackground(StartTool.Wire(video).background);
    }

    static void Friends(GameObject root)
    {
        UI_FriendsUI friends = StartTool.Child<UI_FriendsUI>(root, "FriendsUI");
        friends.friendsObject = StartTool.Child<UI_FriendsUI_FriendObjectUI>(StartTool.Child(friends.gameObject, "friendsListGrid"), "friendsObject");
        // A row is its own invite button: the panel looks for the row on the tapped object.
        friends.friendsObject.inviteButton = StartTool.Add<UIEventListener>(friends.friendsObject.gameObject);
        StartTool.Wire(friends.friendsObject);
        SpriteButton(friends.gameObject, "friendsButton");
        SpriteButton(friends.gameObject, "inviteButton");
        StartTool.Wire(friends);
    }

    /// <summary>An object under parent with empty children named parts, which Wire fills as the fields say.</summary>
    static GameObject Group(GameObject parent, string name, params string[] parts)
    {
        GameObject group = StartTool.Child(parent, name);
        foreach (string part in parts)
        {
            StartTool.Child(group, part);
        }
        return group;
    }

    /// <summary>A button with the "Background" sprite its script recolours.</summary>
    static void SpriteButton(GameObject parent, string name)
    {
        StartTool.Child<UISprite>(StartTool.Child<UIEventListener>(parent, name).gameObject, "Background");
    }

    /// <summary>Moves a panel's parts into its background, which the panel's Show and Hide turn on and off.</summary>
    static void IntoBackground(GameObject background)
    {
        foreach (Transform part in background.transform.parent)
        {
            if (part != background.transform)
            {
                part.SetParent(background.transform);
            }
        }
    }
}
