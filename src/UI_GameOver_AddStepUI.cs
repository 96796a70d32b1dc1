/*
 * Offers a way to continue after a loss: 3 extra moves from a rewarded video or for 9 diamonds, or
 * closing moves on to the game-over panel. Show slides the panel in, but closes it at once when a
 * video has already granted moves in this instance or no rewarded video is ready. Add3Moves sends
 * 3 steps through GameManger's step-change event and sets the status to DropItem so play resumes.
 * Start wires the buttons, hides the diamond button and hides the panel.
 */
using UnityEngine;
using UnityEngine.Advertisements;
public class UI_GameOver_AddStepUI : MonoBehaviour {

    static UI_GameOver_AddStepUI _inter = null;

    public static UI_GameOver_AddStepUI inter
    {
        get
        {
            return _inter;
        }
    }

    static bool isShow = false;

    public UILabel levelLatbel;

    Vector3 hidePosition = new Vector3(0, 2000, 0);
    Vector3 showPosition = Vector3.zero;
    public TweenPosition tweenPosition;

    public UIEventListener watchVideoButton;
    public UIEventListener get3MovesButton;
    public UIEventListener closeButton;

    bool isGetAddStep = false;
    /// <summary>
    /// Set after a video has granted moves; later Show calls then skip straight to game over, so
    /// the video continue is offered once per scene load.
    /// </summary>
    bool isWatchAddStep = false;

    void Awake()
    {
        _inter = this;
    }

    // Use this for initialization
    void Start () {
        watchVideoButton.onClick += watchVideoButton_OnClick;
        get3MovesButton.onClick += get3MovesButton_OnClick;
        closeButton.onClick += closeButton_OnClick;
        get3MovesButton.gameObject.SetActive(false);
        Hide();
    }
	
	// Update is called once per frame
	void Update () {
        levelLatbel.text = "LEVEL:" + (GameManger.getGameLevel.levelID + 1);
        // Once the player can no longer get a video reward, the video button is hidden every
        // frame.
        if (!PlayerDataManger.inter.canGetVideoReward)
        {
            watchVideoButton.gameObject.SetActive(false);
        }
	}

    void watchVideoButton_OnClick(GameObject go)
    {
        // The ad result is routed to HandleShowResult.
        ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
        ADManger.ShowUnityAds(options);

    }

    void get3MovesButton_OnClick(GameObject go)
    {
        // The 9 diamonds are taken and saved before the moves are granted; 10 diamonds leave 1.
        // With fewer, the store opens on the diamond page instead.
        if (PlayerDataManger.inter.diamond >= 9) {
            PlayerDataManger.inter.diamond -= 9;
            PlayerDataManger.inter.Save();
            Add3Moves();

        } else {
          UI_StoreUI.Show();
          UI_StoreUI.ShowPage(UI_StoreUI.StorePage.DiamaondPage);

        }
    }

    void closeButton_OnClick(GameObject go)
    {
        // Closing hands over to the game-over panel, which is where the energy is spent.
        Hide();
        UI_GameOverUI.Show();
    }


    /// <summary>
    /// Failed hides the video button but keeps the panel open. Finished counts one video-move grant
    /// toward today's data, saves it and grants the moves. Skipped changes nothing.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                watchVideoButton.gameObject.SetActive(false);
                break;
            case ShowResult.Finished:
                PlayerDataManger.inter.playerNewDayData.videoGetMoves++;
                PlayerDataManger.inter.Save();
                Add3Moves();
                isWatchAddStep = true;
                break;
            case ShowResult.Skipped:
                break;
        }
    }

    void Add3Moves()
    {
        // Grants 3 steps, then resumes play by moving the game into the DropItem state.
        GameManger.inter.onGameStepChange.Invoke(3);
        GameManger.inter.gameStatus = GameStatus.DropItem;
        Hide();
        AudionManger.inter.Play("PUZZLE_Success_Guitar_1_Fast_Three_Note_Climb_Dry_stereo");
        isGetAddStep = true;
    }

    public static void Show()
    {
        inter.tweenPosition.from = inter.hidePosition;
        inter.tweenPosition.to = inter.showPosition;
        inter.tweenPosition.ResetToPlay();
        inter.gameObject.SetActive(true);

		isShow = true;
        // Both checks can fire on the same Show, running close twice; the second
        // UI_GameOverUI.Show then returns early because of its own isShow guard.
        if (inter.isWatchAddStep)
        {
            inter.watchVideoButton.gameObject.SetActive(false);
            inter.closeButton_OnClick(null);
        }

        if (!Advertisement.IsReady("rewardedVideo"))
        {
            inter.watchVideoButton.gameObject.SetActive(false);
            inter.closeButton_OnClick(null);
        } else
        {
            inter.watchVideoButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only reverses the slide and clears the flag; OnUIFishing deactivates the object afterwards.
    /// </summary>
    public static void Hide()
    {
        inter.tweenPosition.from = inter.showPosition;
        inter.tweenPosition.to = inter.hidePosition;
        inter.tweenPosition.ResetToPlay();
        isShow = false;
    }

    public void OnUIFishing()
    {
        if (!isShow)
        {
            gameObject.SetActive(false);
        }
    }
}
