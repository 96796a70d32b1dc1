/*
 * Shows the lose panel. The static Show runs at most once until Hide: it spends one energy and
 * saves, slides the panel in, and queues an interstitial for when the slide ends. It then fills in
 * the level number, the score, and either the score target or pooled item-target icons showing
 * progress. Those icons pop one after another, starting when the slide finishes. Awake registers
 * the instance and hides the panel at once. Update keeps the energy count and refill timer
 * current. Home loads the Level scene and Restart reloads the current one.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GameOverUI : MonoBehaviour {

    static UI_GameOverUI _inter = null;

    public static UI_GameOverUI inter
    {
        get
        {
            return _inter;
        }
    }

    /// <summary>
    /// Static guard: while set, further Show calls return early, so energy is not spent twice for
    /// one loss.
    /// </summary>
    static bool isShow = false;
    public UILabel gameScoreLabel;
    public UILabel levelLabel;
    public UILabel targetScoreLabel;

    public UILabel energyLabel;
    public UILabel energyCountLabel;

    public UISlider totalSlider;
    public UILabel totalLabel;

    Vector3 hidePosition = new Vector3(0, 2000, 0);
    Vector3 showPosition = Vector3.zero;
    public TweenPosition tweenPosition;
    public GameObject background;

    public UI_GameUI_TargetItemUI targetIcon;
    public GameObject targetIconRoot;

    public UIEventListener homeButton;
    public UIEventListener restartButton;

    public List<TweenScale> targetIconTweenScales = new List<TweenScale>();

    void Awake()
    {
        _inter = this;
        isShow = false;
        if (isShow)
        {
            transform.localPosition = showPosition;
            background.SetActive(true);
            isShow = false;
        }
        else
        {
            transform.localPosition = hidePosition;
            background.SetActive(false);
            isShow = true;
        }
        homeButton.onClick += homeButton_OnClick;
        restartButton.onClick += restartButton_OnClick;
        // Hide plays the slide-out tween and the closing sound here too, so both also happen when
        // the scene loads.
        Hide();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        energyCountLabel.text = PlayerDataManger.inter.energy.ToString();
        // 5 or more shows Full, as on the level map.
        if (PlayerDataManger.inter.energy >= PlayerDataManger.maxEnergy)
        {
            energyLabel.text = "Full";
        }
        else
        {
            // Countdown to the next energy: energyTime minus the time since the last energy was
            // granted.
            energyLabel.text = Jun_GameTool.TimeString(TimeManger.energyTime - TimeManger.inter.getLastEnergyTimeSpace);
        }

    }

    void homeButton_OnClick(GameObject go)
    {
        UI_LoadingUI.LoadLevel("Level");
    }


    void restartButton_OnClick(GameObject go)
    {
        UI_LoadingUI.LoadLevel(Application.loadedLevelName);
    }

    public static void Show()
    {
		if (isShow)
		{
			return;
		}
        // One energy is spent per shown loss and saved at once.
        PlayerDataManger.inter.energy--;
        PlayerDataManger.inter.Save();
        inter.gameObject.SetActive(true);

        inter.tweenPosition.from = inter.hidePosition;
        inter.tweenPosition.to = inter.showPosition;
        inter.tweenPosition.ResetToPlay();
        // The EventDelegate calls DelayShowInterstitial on ADManger.inter by name, with 0.5f as
        // its first parameter, once the slide-in tween finishes.
        EventDelegate newADEventDelegate = new EventDelegate(ADManger.inter, "DelayShowInterstitial");
        newADEventDelegate.parameters[0] = new EventDelegate.Parameter(0.5f);
        inter.tweenPosition.AddOnFinished(newADEventDelegate);
        inter.background.SetActive(true);
        inter.levelLabel.text = "Level:" + (GameManger.getGameLevel.levelID + 1);
        inter.gameScoreLabel.text = "Score:" + GameManger.gamingData.getGameScore;
        // Music is stopped so the lose jingle plays alone.
        AudionManger.inter.StopMusice();
        AudionManger.inter.Play("WinLoseJingles_Honkey Tonk_002");

        // The slider is hidden by default; only PopItemTotal turns it back on below.
        inter.totalSlider.gameObject.SetActive(false);

        switch (GameManger.getGameLevel.passType)
        {
            case GameLevelPassType.Score:
            case GameLevelPassType.ScoreAndStepRunOut:
                inter.targetIconRoot.SetActive(false);
                inter.targetScoreLabel.gameObject.SetActive(true);
                inter.targetScoreLabel.text = "TARGET:" + GameManger.getGameLevel.starScores[0];
                break;
            case GameLevelPassType.PopItem:
            case GameLevelPassType.PopItemTotal:

                if (GameManger.getGameLevel.passType == GameLevelPassType.PopItemTotal) {
                    inter.totalSlider.gameObject.SetActive(true);
                    // Shows collected over needed; for example 12 of 20 gives "12/20" and a slider
                    // value of 0.6.
                    inter.totalLabel.text = GameManger.gamingData.getCurItemTotal + "/" + GameManger.gamingData.getNeedItemTotal;
                    inter.totalSlider.value = GameManger.gamingData.getCurItemTotal * 1f/GameManger.gamingData.getNeedItemTotal;
                }

                inter.targetIconRoot.SetActive(true);
                inter.targetScoreLabel.gameObject.SetActive(false);
                for (int i = 0; i < GameManger.getGameLevel.levelTargetCount; i++)
                {
                    // The gaming-data target holds the current count, while the level's own target
                    // (read below) holds the required count.
                    GameLevel.LevelTarget levelTarget = GameManger.gamingData.GetGamingLevelTarget(i);
                    Texture2D texture2D = levelTarget.targetItem.GetUIShowTexture();
                    GameObject newTargetIcon = null;
                    // The pool is reused as in the level popup. A new icon at index 0 is chained
                    // to the end of the panel slide, and later icons to the previous icon's tween.
                    // Every new icon is appended, so indices stay aligned with targets.
                    if (i < inter.targetIconTweenScales.Count)
                    {
                        newTargetIcon = inter.targetIconTweenScales[i].gameObject;
                        newTargetIcon.SetActive(true);
                    }
                    else {
                        newTargetIcon = NGUITools.AddChild(inter.targetIconRoot, inter.targetIcon.gameObject);
                        TweenScale newTargetIconTweenScale = newTargetIcon.GetComponent<TweenScale>();
                        newTargetIconTweenScale.enabled = false;
                        if (i > 0)
                        {
                            inter.targetIconTweenScales[i - 1].AddOnFinished(newTargetIconTweenScale.ResetToPlay);
                            newTargetIconTweenScale.AddOnFinished(newTargetIconTweenScale.GetComponent<UIPlaySound>().Play);
                        } else {
                            inter.tweenPosition.AddOnFinished(newTargetIconTweenScale.ResetToPlay);
                        }
                        inter.targetIconTweenScales.Add(newTargetIconTweenScale);

                    }
                    UI_GameUI_TargetItemUI targetItemUI = newTargetIcon.GetComponent<UI_GameUI_TargetItemUI>();
                    targetItemUI.SetTargetIcon(texture2D);
                    int needPopItemCount = GameManger.getGameLevel.GetLevelTarget(i).targetCount;
                    int curPopItemCount = levelTarget.targetCount;
                    // For PopItem, an unmet target gets the prefix "[ff0000]X[ffffff]" (NGUI
                    // colour tags) and hides the compose icon; for example 3 of 5 reads "X3/5". A
                    // met target reads like "5/5" and shows the compose icon. For PopItemTotal
                    // every icon just shows a red X, and progress is shown by the slider instead.
                    if (GameManger.getGameLevel.passType == GameLevelPassType.PopItem)
                    {
                        string curShowString = string.Empty;
                        if (curPopItemCount < needPopItemCount)
                        {
                            curShowString += "[ff0000]X[ffffff]";
                            targetItemUI.HideComposeIcon();
                        }
                        else {
                            targetItemUI.ShowComposeIcon();
                        }
                        curShowString = curShowString +  curPopItemCount +"/"+needPopItemCount;
                        targetItemUI.SetLabel(curShowString);
                    } else {
                        targetItemUI.SetLabel("[ff0000]X");
                    }
                    
                    newTargetIcon.transform.localScale = Vector3.zero;
                    inter.targetIconTweenScales[i].enabled = false;

                }
                inter.targetIconRoot.GetComponent<UIGrid>().Reposition();
                // Unlike the level popup, y is forced to 0 here; x moves left by 100 per extra
                // target.
                inter.targetIconRoot.transform.localPosition = new Vector3(-(GameManger.getGameLevel.levelTargetCount - 1) * 100, 0, 0);
                break;
        }

        isShow = true;
    }

    /// <summary>
    /// Reverses the slide and deactivates every pooled icon. Clearing isShow lets the next Show run
    /// again and lets OnUIFishing deactivate the panel.
    /// </summary>
    public static void Hide()
    {
        inter.tweenPosition.from = inter.showPosition;
        inter.tweenPosition.to = inter.hidePosition;
        inter.tweenPosition.ResetToPlay();
        inter.background.SetActive(false);
        for (int i = 0; i < inter.targetIconTweenScales.Count; i++)
        {
            inter.targetIconTweenScales[i].gameObject.SetActive(false);
        }
        AudionManger.inter.Play("PUZZLE_Success_Guitar_1_Fast_Three_Note_Climb_Dry_stereo");
        isShow = false;
    }

    /// <summary>
    /// Called when the panel's slide tween finishes; the panel is deactivated only if it was hidden
    /// meanwhile.
    /// </summary>
    public void OnUIFishing() {
        if (!isShow) {
            gameObject.SetActive(false);
        }
    }
}
