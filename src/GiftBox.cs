/*
 * Runs a two-tap gift box: the first tap plays an interstitial ad and reveals a randomly picked
 * gift icon, and the second passes that gift's index to OnGiftClick subscribers and hides the box.
 * Update shows the box only when the game status is above None and at most BuyProps, an
 * interstitial is ready, no tip is open and no gift is waiting for a decision. The receiver calls
 * GoWork afterwards: true rolls a new gift and counts one more shown box, and false shows the same
 * revealed gift again.
 */
using UnityEngine;
using System;

public class GiftBox : MonoBehaviour
{

    public Texture GiftBoxer;
    public Texture[] GiftTool;
    public Transform GiftBoxRoot;
    public UITexture uiBox;
    private int selectGiftIndex;

    public Action<int> OnGiftClick;

    private bool isClicking = false;

    private bool isAds = true;

    public int maxAdsTotals = 1;
    /// <summary>
    /// Starts at -1 so the GoWork(true) from Start brings it to 0. With maxAdsTotals 1, the next
    /// GoWork(true) makes it 1, and from then on Update keeps the box hidden.
    /// </summary>
    private int adsTotals = -1;
    // Use this for initialization
    void Start()
    {
        isAds = true;
        if (GiftBoxRoot == null)
        {
            GiftBoxRoot = transform.GetChild(0);
        }
        GiftBoxRoot.gameObject.SetActive(false);
        GoWork(true);

    }

    // Update is called once per frame
    void Update()
    {
        if (adsTotals >= maxAdsTotals)
        {
            GiftBoxRoot.gameObject.SetActive(false);
            return;
        }

        if (GameObject.FindObjectOfType<UI_GameTipsInfo>() && GameObject.FindObjectOfType<UI_GameTipsInfo>().hasTips())//是否有提示，有则不让广告显示
            return;

        if (isClicking)
        {
            GiftBoxRoot.gameObject.SetActive(false);
            return;
        }


        if (GameManger.inter.gameStatus > GameStatus.None && GameManger.inter.gameStatus <= GameStatus.BuyProps)
        {
            if (GoogleMobileAd.IsInterstitialReady)
                GiftBoxRoot.gameObject.SetActive(true);

        }
        else
        {
            GiftBoxRoot.gameObject.SetActive(false);
        }

    }

    public void GoWork(bool isUse)
    {
        isClicking = false;

        if (isUse)
        {
            selectGiftIndex = UnityEngine.Random.Range(0, GiftTool.Length);
            adsTotals++;
            isAds = true;
            uiBox.mainTexture = GiftBoxer;
        }
        else
        {
            GiftBoxRoot.gameObject.SetActive(true);
        }
    }





    public void GiftOnClick()
    {
        if (isAds)
        {
            ADManger.inter.DelayShowInterstitial(0.3f);
            uiBox.mainTexture = GiftTool[selectGiftIndex];

            isAds = false;
        }
        else
        {
            if (OnGiftClick != null)
                OnGiftClick(selectGiftIndex);
            GiftBoxRoot.gameObject.SetActive(false);
            // This flag stops Update from showing the box again until GoWork clears it.
            isClicking = true;
        }
    }





}
