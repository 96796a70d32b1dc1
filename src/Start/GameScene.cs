using UnityEngine;

/// <summary>
/// The scene "Game", as its scene file held it.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        // The board: GameManger centres itemGameUI on the HUD's origin, and the tiles, grounds, floating
        // scores and line sit at the lattices' local positions in it. The camera looks at the origin.
        GameManger manger = StartTool.Child<GameManger>(null, "GameManger");
        manger.itemUI = GameAssets.tile;
        manger.ground = GameAssets.ground;
        manger.popComposeSetting = GameAssets.popComposeSetting;
        manger.linePopSetting = GameAssets.linePopSetting;
        manger.gameSoundSetting = GameAssets.gameSoundSetting;
        manger.gameEffectSetting = GameAssets.gameEffectSetting;
        GameUI gameUI = StartTool.Child<GameUI>(manger.gameObject, "GameUI");
        GameObject board = StartTool.Child(gameUI.gameObject, "itemGameUI");
        StartTool.Child(board, "groundRoot");
        StartTool.Child(board, "itemRoot");
        StartTool.Wire(StartTool.Child<ScoreHUDRoot>(board, "ScoreHUDRoot"));
        StartTool.Wire(StartTool.Child<UI_LineLatticesUI>(board, "UI_LineLatticesUI"));
        StartTool.Wire(manger);
        StartTool.Add<ItemCamera>(manger.itemCamera.gameObject);
        manger.itemCamera.transform.localPosition = new Vector3(0, 0, -100);

        // The HUD. Tiles fly to the replaced-item panel's icon.
        UI_ItemUI_ReplacedItemUI replaced = At(StartTool.Child<UI_ItemUI_ReplacedItemUI>(gameUI.gameObject, "UI_ItemUI_ReplacedItemUI"), 540, 0);
        GameObject items = StartTool.Child<TweenPosition>(replaced.gameObject, "itemsRoot").gameObject;
        StartTool.Add<UITexture>(Pop(StartTool.Child<TweenPosition>(items, "itemNote").gameObject).gameObject);
        gameUI.replacedItemPos = StartTool.Child<UITexture>(items, "getTexture").transform;
        StartTool.Wire(replaced);
        gameUI.itemUI = board.transform;
        Pop(StartTool.Child<UILabel>(StartTool.Child(gameUI.gameObject, "hitUI"), "hitLabel").gameObject);
        TargetItem(gameUI.gameObject, "assetTargetItemUI").transform.localScale = Vector3.zero;
        TargetItem(gameUI.gameObject, "ITNItemUI");
        StartTool.Wire(gameUI);
        gameUI.scoreBar.foregroundWidget = StartTool.Child<UISprite>(gameUI.scoreBar.gameObject, "foreground");
        gameUI.scoreStar = StartTool.Children<UISprite>(gameUI.scoreBar.gameObject, "scoreStar", 3);
        At(gameUI.stepLabel, -440, 840);
        At(gameUI.pauseButton, 440, 840);
        At(gameUI.scoreBar, -300, 720);
        At(gameUI.targetItemUIGrid, 0, 840);
        At(gameUI.scoreTargetUI, 0, 840);
        At(gameUI.popItemTotalUI, 0, 840);
        At(gameUI.ITNItemUI, -440, 700);

        UI_GameUIManger uiManger = StartTool.Wire(StartTool.Child<UI_GameUIManger>(null, "UI_GameUIManger"));
        Pop(uiManger.RearrangeItemUI).animationCurve = Hold(0f, 1f, 0f);
        StartTool.Child<UILabel>(uiManger.RearrangeItemUI, "label").text = "NO MORE MOVES";

        // The prop bar at the bottom, kept above the banner, with its confirm panel and the tile marker.
        UI_PopPropUI props = At(StartTool.Child<UI_PopPropUI>(null, "UI_PopPropUI"), 0, -820);
        StartTool.Add<UIMatchAD>(props.gameObject);
        props.puzzlePopProps = GameAssets.puzzlePopProps;
        GameObject grid = StartTool.Child<UIGrid>(StartTool.Child<TweenPosition>(props.gameObject, "propsObjectUI").gameObject, "propsUIGrid").gameObject;
        grid.transform.localPosition = new Vector3((1 - props.puzzlePopProps.propCount) * 100, 0, 0);
        props.propObjectUI = StartTool.Child<UI_PopPropObjectUI>(grid, "propObjectUI");
        props.propObjectUI.propsData = new PuzzlePopProps.PropsData();
        StartTool.Add<UIEventListener>(props.propObjectUI.gameObject);
        StartTool.Wire(props.propObjectUI);
        GameObject select = StartTool.Child<TweenPosition>(props.gameObject, "selectUI").gameObject;
        StartTool.Child<UIEventListener>(select, "yesButton");
        StartTool.Child<UIEventListener>(select, "noButton");
        StartTool.Child(StartTool.Child(props.gameObject, "selectIcon"), "selectIconEffect");
        StartTool.Wire(props);
        // The bar's add buttons and the extra-moves offer open the store, built as the scene "Level" has it.
        LevelScene.Store(null);

        // The gift box: its button shows the box, or the prop it gives (one texture per prop).
        GiftBox gift = At(StartTool.Child<GiftBox>(null, "GiftBox"), 440, 700);
        gift.GiftBoxer = StartTool.Texture("GiftBox");
        gift.GiftTool = new Texture[GameAssets.puzzlePopProps.propCount];
        for (int i = 0; i < gift.GiftTool.Length; i++)
        {
            gift.GiftTool[i] = GameAssets.puzzlePopProps.GetProp(i).propsIcon;
        }
        UIEventListener giftButton = StartTool.Child<UIEventListener>(gift.gameObject, "GiftBoxRoot");
        giftButton.onClick += delegate { gift.GiftOnClick(); };
        gift.uiBox = StartTool.Child<UITexture>(giftButton.gameObject, "uiBox");
        StartTool.Wire(gift);
        StartTool.Child<UI_GameTipsInfo>(null, "UI_GameTipsInfo");

        // The effects that fly or draw between the board and the HUD, from their templates.
        StartTool.Wire(StartTool.Child<FllowParticles>(null, "FllowParticles"));
        StartTool.Wire(StartTool.Child<FllowLineParticles>(null, "FllowLineParticles"));
        Effect_LineEffect lineEffect = StartTool.Child<Effect_LineEffect>(null, "Effect_LineEffect");
        lineEffect.lineObject = StartTool.Wire(StartTool.Child<Effect_LineObject>(lineEffect.gameObject, "lineObject"));

        // The panels. The goal panel and the completed tip pass through the screen and hold in the middle.
        UI_GamingUI_GameLevelTargetUI goal = StartTool.Child<UI_GamingUI_GameLevelTargetUI>(null, "UI_GamingUI_GameLevelTargetUI");
        PassThrough(goal);
        Goals(goal.gameObject);
        StartTool.Wire(goal);
        UI_LevelCompletedTipUI completed = StartTool.Child<UI_LevelCompletedTipUI>(null, "UI_LevelCompletedTipUI");
        PassThrough(completed);
        StartTool.Child<UILabel>(completed.gameObject, "label").text = "LEVEL COMPLETED";
        UI_DiamondLevelTipUI diamondTip = StartTool.Child<UI_DiamondLevelTipUI>(null, "UI_DiamondLevelTipUI");
        StartTool.Add<TweenPosition>(diamondTip.gameObject).to = new Vector3(0, 2000, 0);
        StartTool.Child<UILabel>(diamondTip.gameObject, "label").text = "LINE 3 OR MORE SAME PIECES";
        StartTool.Wire(diamondTip);

        UI_PauseUI pause = StartTool.Child<UI_PauseUI>(null, "UI_PauseUI");
        Goals(pause.gameObject);
        StartTool.Child<UISprite>(StartTool.Child<UIEventListener>(pause.gameObject, "musiceButton").gameObject, "musiceSprite");
        StartTool.Child<UISprite>(StartTool.Child<UIEventListener>(pause.gameObject, "soundButton").gameObject, "soundSprite");
        StartTool.Wire(pause);

        UI_LevelPassUI pass = StartTool.Child<UI_LevelPassUI>(null, "UI_LevelPassUI");
        pass.tweenPosition = Fishing(pass);
        pass.stars = StartTool.Children<UISprite>(pass.gameObject, "stars", 3);
        foreach (UISprite star in pass.stars)
        {
            Pop(star.gameObject);
        }
        StartTool.Wire(pass);

        UI_GameOver_AddStepUI addStep = StartTool.Child<UI_GameOver_AddStepUI>(null, "UI_GameOver_AddStepUI");
        addStep.tweenPosition = Fishing(addStep);
        StartTool.Wire(addStep);

        UI_GameOverUI gameOver = StartTool.Child<UI_GameOverUI>(null, "UI_GameOverUI");
        gameOver.tweenPosition = Fishing(gameOver);
        UI_GameUI_TargetItemUI targetIcon = TargetItem(gameOver.gameObject, "targetIcon");
        targetIcon.transform.localScale = Vector3.zero;
        StartTool.Add<UIPlaySound>(targetIcon.gameObject);
        StartTool.Child<UIGrid>(gameOver.gameObject, "targetIconRoot");
        StartTool.Wire(gameOver);

        StartTool.LoadingCover(null);
    }

    static T At<T>(T part, float x, float y) where T : Component
    {
        part.transform.localPosition = new Vector3(x, y, 0);
        return part;
    }

    /// <summary>A goal tile: icon, count, the met mark, and the scale tween it pops in with.</summary>
    static UI_GameUI_TargetItemUI TargetItem(GameObject parent, string name)
    {
        UI_GameUI_TargetItemUI target = StartTool.Child<UI_GameUI_TargetItemUI>(parent, name);
        Pop(target.gameObject);
        return StartTool.Wire(target);
    }

    /// <summary>The level goal as the goal and pause panels show it: a score, goal tiles, or a total of items.</summary>
    static void Goals(GameObject panel)
    {
        StartTool.Child<UILabel>(StartTool.Child(panel, "scoreObj"), "targetScore");
        TargetItem(StartTool.Child<UIGrid>(StartTool.Child(panel, "itemObj"), "itemGrid").gameObject, "targetItemUI");
        GameObject total = StartTool.Child(panel, "itemTotalObj");
        StartTool.Child<UITexture>(StartTool.Child<UIGrid>(total, "itemTotalGrid").gameObject, "itemTotalTarget");
        StartTool.Child<UILabel>(total, "itemTotalLabel");
    }

    static TweenScale Pop(GameObject go)
    {
        TweenScale tween = StartTool.Add<TweenScale>(go);
        tween.from = Vector3.zero;
        return tween;
    }

    /// <summary>The panel's slide, which calls its OnUIFishing when done; its Show and Hide set the way.</summary>
    static TweenPosition Fishing(MonoBehaviour panel)
    {
        TweenPosition tween = StartTool.Add<TweenPosition>(panel.gameObject);
        tween.AddOnFinished(new EventDelegate(panel, "OnUIFishing"));
        return tween;
    }

    static void PassThrough(MonoBehaviour panel)
    {
        TweenPosition tween = StartTool.Add<TweenPosition>(panel.gameObject);
        tween.from = new Vector3(0, 2000, 0);
        tween.to = new Vector3(0, -2000, 0);
        tween.duration = 1.5f;
        tween.animationCurve = Hold(0f, 0.5f, 1f);
    }

    /// <summary>A curve from start to middle in its first quarter, holding there until its last quarter, then to end.</summary>
    static AnimationCurve Hold(float start, float middle, float end)
    {
        return new AnimationCurve(new Keyframe(0f, start), new Keyframe(0.25f, middle), new Keyframe(0.75f, middle), new Keyframe(1f, end));
    }
}
