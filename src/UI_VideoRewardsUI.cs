/*
 * Runs the energy panel: it counts down to the next energy point, lets the player watch a Unity
 * Ads video for one energy and links to the store's energy page. Awake stores the instance for the
 * static Show and Hide. A finished video swaps in a confirmation view, and Update closes the panel
 * about 1.4 seconds later.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// 视频奖励UI
/// </summary>
public class UI_VideoRewardsUI : MonoBehaviour
{

    public static UI_VideoRewardsUI inter;

    public UILabel timeLabel;
    public UIEventListener closeButton;
    public UIEventListener watchButton;
    public UIEventListener goToStoreButton;


    Vector3 hidePosition = new Vector3(0, 2000, 0);
    Vector3 showPosition = Vector3.zero;
    public TweenPosition tweenPosition;
    public GameObject background;

    public GameObject defulUI;
    public GameObject addEnergyUI;

    float timeNote;
    bool showAddEnergy;

    void Awake()
    {
        inter = this;


    }

    // Use this for initialization
    void Start()
    {
        closeButton.onClick += closeButton_OnClick;
        watchButton.onClick += watchButton_OnClick;
        goToStoreButton.onClick += goToStoreButton_OnClick;
        Hide();
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshes the time left every frame: energyTime minus the time since the last energy
        // point.
        timeLabel.text = Jun_GameTool.TimeString(TimeManger.energyTime - TimeManger.inter.getLastEnergyTimeSpace);

        if (showAddEnergy)
        {
            if(Time.time - timeNote > 1.4f)
            {
                Hide();
                showAddEnergy = false;
            }

        }


        // Once today's video reward is used up, the watch button is hidden even while the panel is
        // open.
        if (!PlayerDataManger.inter.canGetVideoReward)
        {
            inter.watchButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    /// <param name="go"></param>
    void closeButton_OnClick(GameObject go)
    {
        Hide();
    }

    /// <summary>
    /// 看视频
    /// </summary>
    /// <param name="go"></param>
    void watchButton_OnClick(GameObject go)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        ADManger.ShowUnityAds(options);
    }


    /// <summary>
    /// 去商店
    /// </summary>
    /// <param name="go"></param>
    void goToStoreButton_OnClick(GameObject go)
    {
        // Opens the store over this panel, which stays open, and switches the store to the energy
        // page.
        UI_StoreUI.Show();
        UI_StoreUI.ShowPage(UI_StoreUI.StorePage.EnergyPage);
    }

    /// <summary>
    /// Swaps the default view for the confirmation and starts the 1.4 second timer that Update
    /// reads.
    /// </summary>
    void SetAddEnergyUI()
    {
        defulUI.SetActive(false);
        addEnergyUI.SetActive(true);
        timeNote = Time.time;
        showAddEnergy = true;
    }

    public static void Show()
    {
        inter.tweenPosition.from = inter.hidePosition;
        inter.tweenPosition.to = inter.showPosition;
        inter.tweenPosition.ResetToPlay();


        inter.background.SetActive(true);

        // Each opening resets to the default view, undoing a confirmation left from the last
        // video.
        inter.defulUI.SetActive(true);
        inter.addEnergyUI.SetActive(false);

        // Each opening shows the watch button again while a video is ready and today's limit is
        // not used up.
        if (!Advertisement.IsReady())
        {
            inter.watchButton.gameObject.SetActive(false);
        }
        else
        {
            inter.watchButton.gameObject.SetActive(PlayerDataManger.inter.canGetVideoReward);
        }

        AudionManger.inter.Play("PUZZLE_Success_Harp_Three_Note_Fast_Wet_stereo");
    }

    /// <summary>
    /// Start also calls Hide, so the panel begins off screen.
    /// </summary>
    public static void Hide()
    {
        inter.tweenPosition.from = inter.showPosition;
        inter.tweenPosition.to = inter.hidePosition;
        inter.tweenPosition.ResetToPlay();


        inter.background.SetActive(false);

        AudionManger.inter.Play("PUZZLE_Success_Guitar_1_Fast_Three_Note_Climb_Dry_stereo");
    }

    /// <summary>
    /// Skipped and unknown results give nothing and leave the button as it is.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed://失败
                // A failed video hides the button until the panel is opened again.
                watchButton.gameObject.SetActive(false);
                break;
            case ShowResult.Finished://完成后
                // A finished video counts toward today's video energy, adds one energy point and
                // saves before showing the confirmation.
                PlayerDataManger.inter.playerNewDayData.videoGetEnergy++;
                PlayerDataManger.inter.energy++;
                PlayerDataManger.inter.Save();
                SetAddEnergyUI();

                break;
            case ShowResult.Skipped://跳过
                break;
            default:
                break;
        }
    }

    void OnInterstitialClosed()
    {

    }

}
