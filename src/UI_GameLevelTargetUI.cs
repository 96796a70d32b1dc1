/*
 * Runs the level-info popup shown before play. The static Show fills it for a GameLevel with its
 * number, stars, and either a score target or pooled item-target icons, then slides it in from off
 * screen. Play starts the Game scene, or opens the video-rewards popup when energy is out and the
 * level is energy-restricted. Show and Hide work through the instance stored in Awake, so Awake
 * must run first. Target icons are pooled in targetIconTweenScales and reused from one Show to the
 * next; Hide deactivates every pooled icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GameLevelTargetUI : MonoBehaviour {

    static UI_GameLevelTargetUI _inter = null;

    public static UI_GameLevelTargetUI inter
    {
        get
        {
            return _inter;
        }
    }

    static bool isShow = false;
    /// <summary>
    /// 2000 units above centre, the off-screen end of the slide tween.
    /// </summary>
    Vector3 hidePosition = new Vector3(0, 2000, 0);
    Vector3 showPosition = Vector3.zero;
    public TweenPosition tweenPosition;
    public GameObject background;
    public UILabel levelLabel;
    public UISprite[] levelStars;
    public UITexture targetIcon;
    public GameObject targetIconRoot;
    public UILabel targetScoreLabel;
    public UIEventListener playButton;
    public UIEventListener closeButton;

    public List<TweenScale> targetIconTweenScales = new List<TweenScale>();

    GameLevel showLevel;
    /// <summary>
    /// isShow is cleared just before the test, so the else branch runs: the panel starts at
    /// hidePosition with the background off.
    /// </summary>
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
        else {
            transform.localPosition = hidePosition;
            background.SetActive(false);
            isShow = true;

        }
        // The template icon's own TweenScale becomes pool entry 0, so the first target reuses the
        // template itself.
        targetIconTweenScales.Add(targetIcon.GetComponent<TweenScale>());
        playButton.onClick += playButton_OnClick;
        closeButton.onClick += closeButton_OnClick;
    }

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void playButton_OnClick(GameObject go)
    {
        // Playing is allowed when energy is above 0 or the level is not energy-restricted. The
        // level is handed to GameManger before the Game scene is loaded.
        if(PlayerDataManger.inter.energy > 0 || !showLevel.isEnergyRestricted)
        {
            GameManger.SetGameLevel(showLevel);
            UI_LoadingUI.LoadLevel("Game");
        } else
        {
            UI_VideoRewardsUI.Show();
        }
    }

    void closeButton_OnClick(GameObject go)
    {
        Hide();
    }

    public static void Show(GameLevel level)
    {
        inter.tweenPosition.from = inter.hidePosition;
        inter.tweenPosition.to = inter.showPosition;
        inter.tweenPosition.ResetToPlay();
        inter.background.SetActive(true);
        inter.showLevel = level;
        // levelID is zero-based, so ID 0 shows as "Level:1".
        inter.levelLabel.text = "Level:" + (level.levelID + 1);
        AudionManger.inter.Play("PUZZLE_Success_Harp_Three_Note_Fast_Wet_stereo");
        //show star
        for (int i = 0; i < inter.levelStars.Length; i++)
        {
            // Stars below starCount are filled and the rest show the empty sprite; starCount 2
            // with 3 sprites gives filled, filled, empty.
            if (i < level.starCount)
            {
                inter.levelStars[i].spriteName = "btn_level_star";

            } else {
                inter.levelStars[i].spriteName = "btn_level_star_bg";
            }
        }
        // Score types show the first entry of starScores as the target. Item types show one icon
        // per target. Any other pass type leaves both widgets as they were.
        switch (level.passType)
        {
            case GameLevelPassType.Score:
            case GameLevelPassType.ScoreAndStepRunOut:
                inter.targetIconRoot.SetActive(false);
                inter.targetScoreLabel.gameObject.SetActive(true);
                inter.targetScoreLabel.text = "TARGET:" + level.starScores[0];
                break;
            case GameLevelPassType.PopItem:
            case GameLevelPassType.PopItemTotal:
                inter.targetIconRoot.SetActive(true);
                inter.targetScoreLabel.gameObject.SetActive(false);
                for (int i = 0; i < level.levelTargetCount; i++)
                {
                    Texture2D texture2D = level.GetLevelTarget(i).targetItem.GetUIShowTexture();
                    GameObject newTargetIcon = null;
                    // Existing pool entries are reactivated. Past the pool, the template is cloned
                    // under targetIconRoot with its tween disabled. A clone at index above 0 is
                    // chained to start when the previous icon's tween finishes and to play its
                    // sound when its own tween ends, then it is appended to the pool.
                    if (i < inter.targetIconTweenScales.Count)
                    {
                        newTargetIcon = inter.targetIconTweenScales[i].gameObject;
                        newTargetIcon.SetActive(true);
                    } else {
                        newTargetIcon = NGUITools.AddChild(inter.targetIconRoot, inter.targetIcon.gameObject);
                        TweenScale newTargetIconTweenScale = newTargetIcon.GetComponent<TweenScale>();
                        newTargetIconTweenScale.enabled = false;
                        if (i > 0)
                        {
                            newTargetIconTweenScale.onFinished.Clear();
                            inter.targetIconTweenScales[i - 1].AddOnFinished(newTargetIconTweenScale.ResetToPlay);
                            newTargetIconTweenScale.AddOnFinished(newTargetIconTweenScale.GetComponent<UIPlaySound>().Play);

                            inter.targetIconTweenScales.Add(newTargetIconTweenScale);
                        }
                    }
                    UITexture texture = newTargetIcon.GetComponent<UITexture>();
                    texture.mainTexture = texture2D;
                    // Each icon starts at scale zero with its tween disabled, so it stays
                    // invisible until a ResetToPlay reaches it.
                    newTargetIcon.transform.localScale = Vector3.zero;
                    inter.targetIconTweenScales[i].enabled = false;
                }
                inter.targetIconRoot.GetComponent<UIGrid>().Reposition();
                // The root is shifted left by 100 per extra target, so 3 targets give x = -200; y
                // is kept.
                inter.targetIconRoot.transform.localPosition = new Vector3(-(level.levelTargetCount - 1) * 100, inter.targetIconRoot.transform.localPosition.y, 0);
                break;
        }
        isShow = true;
    }

    /// <summary>
    /// Slides the panel back up, hides the background and deactivates every pooled icon, so the
    /// next Show reactivates only the icons it needs.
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

}
