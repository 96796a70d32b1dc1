/*
 * Runs the store panel: it lists diamond, gold, prop or energy offers on a page, charges diamonds
 * for in-game offers, passes money offers to Google in-app purchase and grants diamonds for
 * rewarded videos. Awake stores a single instance, and the static Show, Hide, ShowPage and
 * GetBuyGoodes all go through it, so they need that Awake to have run. Offer entries are pooled
 * between two lists. ShowPage returns every shown entry to the hidden list, and each page draws
 * entries back out, cloning the template only when the pool is empty. Purchase results are
 * reported through the success popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class UI_StoreUI : MonoBehaviour {

    public TweenPosition tweenPosition;
    public GameObject background;
    static bool isShow = false;

    public enum StorePage
    {
        DiamaondPage, GoldPage, EnergyPage, PropsPage, GiftPage
    }
    public static StorePage curPage;

    public PuzzlePopProps puzzlePopProps;
    public GoodsListSetting goldStoreSetting;
    public GoodsListSetting diamondStoreSetting;


    public UI_StoreUI_GoodsObjectUI goodsObjectUI;
    public UIGrid goodsUIGrid;
    public UILabel descriptionLabel;

    public UIEventListener closeButton;

    public Texture2D diamondTexture;
    public Texture2D goldTexture;
    public Texture2D moneyTexture;


    //购买能量
    public GameObject buyEnegyUI;
    public UIEventListener buyEnegyButton;

    //钻石赠送
    public GameObject watchVideoGetDiamondUI;
    public UIEventListener watchVideoGetDiamondUI_WatchButton;

    /// <summary>
    /// Holds the entries currently on the page, in the order the page asked for them; ShowPage uses
    /// this order for the grid.
    /// </summary>
    List<UI_StoreUI_GoodsObjectUI> showPuzzlePopPropsList = new List<UI_StoreUI_GoodsObjectUI>();
    /// <summary>
    /// Holds inactive entries kept for reuse. Each one already has its pay button wired, so reusing
    /// an entry must not subscribe again.
    /// </summary>
    List<UI_StoreUI_GoodsObjectUI> hidePuzzlePopPropsList = new List<UI_StoreUI_GoodsObjectUI>();

    Vector3 hidePosition = new Vector3(0, 2000, 0);
    Vector3 showPosition = Vector3.zero;

    private static UI_StoreUI _inter = null;

    public static UI_StoreUI inter
    {
        get
        {
            return _inter;
        }
    }

    void Awake()
    {
        _inter = this;
        puzzlePopProps.Load();
        // The template entry starts in the pool, so it is the first entry any page uses, and its
        // pay button is wired here once.
        hidePuzzlePopPropsList.Add(goodsObjectUI);
        goodsObjectUI.gameObject.SetActive(false);

        goodsObjectUI.payButton.GetComponent<UIEventListener>().onClick += BuyButton_OnClick;

        // Because isShow is cleared just before the test, the else branch runs: the store starts
        // off screen at (0,2000,0) with the background off.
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


        

    }


    void Start()
    {
        ShowPage(StorePage.PropsPage);
        closeButton.onClick += closeButton_OnClick;


        buyEnegyButton.onClick += buyEnegyButton_OnClick;
        watchVideoGetDiamondUI_WatchButton.onClick += watchVideoGetDiamondUI_WatchButton_OnClick;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void closeButton_OnClick(GameObject go)
    {
        Hide();
    }


    public static void ShowPage(StorePage page)
    {
        // The video-for-diamonds panel is hidden here, and only the diamond page turns it back on.
        inter.watchVideoGetDiamondUI.SetActive(false);

        inter.ClearAllObjectUI();
        switch (page)
        {
            case StorePage.DiamaondPage:

                inter.ShowDiamondPage();
                break;
            case StorePage.GoldPage:
                inter.ShowGoldPage();
                break;
            case StorePage.EnergyPage:
                inter.ShowEnergyPage();
                break;
            case StorePage.PropsPage:
                inter.ShowPropsPage();
                break;
            case StorePage.GiftPage:
                inter.ShowGiftPage();
                break;
            default:
                break;
        }
        // Reused entries keep their old sibling places, so the hierarchy is reordered to match the
        // list before the grid repositions them. The video panel is then placed first.
        for (int i = 0; i < inter.showPuzzlePopPropsList.Count; i++)
        {
            inter.showPuzzlePopPropsList[i].transform.SetSiblingIndex(i);
        }
        inter.watchVideoGetDiamondUI.transform.SetAsFirstSibling();

        inter.goodsUIGrid.Reposition();
    }



    void ShowDiamondPage()
    {
        // The video panel appears only while the player can still take a video reward.
        if (!PlayerDataManger.inter.canGetVideoReward)
        {
            watchVideoGetDiamondUI.SetActive(false);
        }
        else
        {
            watchVideoGetDiamondUI.SetActive(true);
        }
        buyEnegyUI.SetActive(false);

        

        for (int i = 0; i < diamondStoreSetting.goods.Count; i++)
        {
            StoreGoods curGoods = diamondStoreSetting.goods[i];
            UI_StoreUI_GoodsObjectUI objUI = GetNewGoodsObjectUI();
            objUI.SetData(curGoods);
        }

    }

    void ShowGoldPage()
    {
        buyEnegyUI.SetActive(false);
        for (int i = 0; i < goldStoreSetting.goods.Count; i++)
        {
            StoreGoods curGoods = goldStoreSetting.goods[i];
            UI_StoreUI_GoodsObjectUI objUI = GetNewGoodsObjectUI();
            objUI.SetData(curGoods);
        }
    }


    void ShowEnergyPage()
    {
        buyEnegyUI.SetActive(true);
    }


    void watchVideoGetDiamondUI_WatchButton_OnClick(GameObject go)
    {
        // Plays a Unity Ads video. HandleShowResult gives the reward only when the result is
        // Finished.
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        ADManger.ShowUnityAds(options);
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                break;
            // A finished video counts toward today's video diamonds, adds 3 diamonds and saves. It
            // then rebuilds the diamond page so the video panel follows canGetVideoReward again.
            case ShowResult.Finished:
                PlayerDataManger.inter.playerNewDayData.videoGetDiamond++;
                PlayerDataManger.inter.diamond += 3;
                PlayerDataManger.inter.Save();
                ShowPage(StorePage.DiamaondPage);
                // This offer is built only for the success popup, which shows its getCount of 3
                // and the diamond icon.
                StoreGoods goods = new StoreGoods();
                goods.getCount = 3;
                goods.goodsIcon = diamondTexture;
                UI_StoreUI_SuccessfulPurchaseUI.inter.OnSuccessfulPurchase(goods);
                break;
            case ShowResult.Skipped:
                break;
            default:
                break;
        }
    }

    void buyEnegyButton_OnClick(GameObject go)
    {
        // Costs 10 diamonds and fills energy to maxEnergy instead of adding to it, so a player
        // with 12 diamonds keeps 2. With too few diamonds, the player is sent to the diamond page
        // instead.
        if (PlayerDataManger.inter.diamond >= 10)
        {
            PlayerDataManger.inter.diamond -= 10;
            PlayerDataManger.inter.energy = PlayerDataManger.maxEnergy;
            PlayerDataManger.inter.Save();
            Hide();
        }
        else
        {
            ShowPage(StorePage.DiamaondPage);
        }
    }

    void ShowPropsPage()
    {
        buyEnegyUI.SetActive(false);
        for (int i = 0; i < puzzlePopProps.propCount; i++)
        {
            PuzzlePopProps.PropsData curProp = puzzlePopProps.GetProp(i);

            // Each prop is offered as 3 units for its propPrice in diamonds.
            StoreGoods goods = new StoreGoods()
            {
                goodsIcon = curProp.propsIcon,
                getType = StoreGoods.GoodsType.Props,
                propsID = curProp.propsID,
                getCount = 3,
                payType = StoreGoods.GoodsType.Diamond,
                payCount = curProp.propPrice,
                payItemIcon = diamondTexture
            };

            UI_StoreUI_GoodsObjectUI objUI = GetNewGoodsObjectUI();
            if (objUI != null)
            {
                objUI.SetData(goods);
            }
        }
    }

    void ShowGiftPage()
    {
        buyEnegyUI.SetActive(false);

    }


    /// <summary>
    /// Takes the last pooled entry and reactivates it. If the pool is empty, it clones the template
    /// under the grid and wires the clone's pay button once. Either way the entry joins the shown
    /// list.
    /// </summary>
    UI_StoreUI_GoodsObjectUI GetNewGoodsObjectUI()
    {
        UI_StoreUI_GoodsObjectUI objUI = null;
        if (hidePuzzlePopPropsList.Count > 0)
        {
            objUI = hidePuzzlePopPropsList[hidePuzzlePopPropsList.Count - 1];

            hidePuzzlePopPropsList.Remove(objUI);
            objUI.gameObject.SetActive(true);
        }
        else
        {
            GameObject go = NGUITools.AddChild(goodsUIGrid.gameObject, goodsObjectUI.gameObject);
            objUI = go.GetComponent<UI_StoreUI_GoodsObjectUI>();
            objUI.payButton.GetComponent<UIEventListener>().onClick += BuyButton_OnClick;
        }
        showPuzzlePopPropsList.Add(objUI);
        return objUI;
    }

    /// <summary>
    /// Moves shown entries to the pool from the end, which reverses their order. Shown A, B, C
    /// become pool C, B, A, and the next page's GetNewGoodsObjectUI draws A first, then B, then C.
    /// </summary>
    void ClearAllObjectUI()
    {
        while(showPuzzlePopPropsList.Count > 0)
        {
            UI_StoreUI_GoodsObjectUI objUI = showPuzzlePopPropsList[showPuzzlePopPropsList.Count - 1];
            objUI.gameObject.SetActive(false);
            showPuzzlePopPropsList.Remove(objUI);
            hidePuzzlePopPropsList.Add(objUI);
        }
    }

    void BuyButton_OnClick(GameObject go)
    {
        // The click comes from the pay button, so the entry is found on a parent and its current
        // offer is bought.
        UI_StoreUI_GoodsObjectUI getObjectUI = go.transform.GetComponentInParent<UI_StoreUI_GoodsObjectUI>();
        DoBuyGoods(getObjectUI.getCurGoods);
    }

    /// <summary>
    /// 进行购买
    /// </summary>
    /// <param name="goods"></param>
    void DoBuyGoods(StoreGoods goods)
    {
        switch (goods.payType)
        {
            // Money offers go to Google in-app purchase and the store closes at once; nothing is
            // granted here.
            case StoreGoods.GoodsType.Money:
                AndroidGoogleIAP.purchase(goods);
                Hide();
                break;
            case StoreGoods.GoodsType.Gold:
                break;
            case StoreGoods.GoodsType.Props:
                break;
            case StoreGoods.GoodsType.Energy:
                break;
            case StoreGoods.GoodsType.Diamond:
                // Diamonds are deducted and saved before the goods are granted, and payCount is
                // cast to int when subtracted. With too few diamonds, the failure popup shows and
                // the store stays open.
                if(PlayerDataManger.inter.diamond >= goods.payCount)
                {
                    PlayerDataManger.inter.diamond -= (int)goods.payCount;
                    PlayerDataManger.inter.Save();

                    GetBuyGoodes(goods);
                    Hide();
                }else
                {
                    UI_StoreUI_SuccessfulPurchaseUI.inter.OnPurchaseFailed(goods);
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 获得内购商品
    /// </summary>
    /// <param name="goods"></param>
    public static void GetBuyGoodes(StoreGoods goods)
    {
        switch (goods.getType)
        {
            case StoreGoods.GoodsType.Gold:
                PlayerDataManger.inter.gold += goods.getCount;
                break;
            case StoreGoods.GoodsType.Diamond:
                PlayerDataManger.inter.diamond += goods.getCount;
                break;
            case StoreGoods.GoodsType.Props:
                // Adds to the first prop whose propsID matches. Prop data is saved only when a
                // match is found; with no match nothing is added.
                for (int i = 0; i < inter.puzzlePopProps.propCount; i++)
                {
                    if (inter.puzzlePopProps.GetProp(i).propsID == goods.propsID)
                    {
                        inter.puzzlePopProps.GetProp(i).playerOwnCount += goods.getCount;
                        inter.puzzlePopProps.Save();
                        break;
                    }
                }
                break;
            case StoreGoods.GoodsType.Energy:
                break;
            default:
                break;
        }
        // Player data is saved and the success popup is shown for every type, including Energy and
        // an unmatched prop, which grant nothing.
        PlayerDataManger.inter.Save();
        UI_StoreUI_SuccessfulPurchaseUI.inter.OnSuccessfulPurchase(goods);
    }

    /// <summary>
    /// Slides the store in from (0,2000,0) and shows the background; it does not rebuild the page.
    /// </summary>
    public static void Show()
    {
        inter.tweenPosition.from = inter.hidePosition;
        inter.tweenPosition.to = inter.showPosition;
        inter.tweenPosition.ResetToPlay();
        inter.background.SetActive(true);
        isShow = true;
    }

    public static void Hide()
    {
        inter.tweenPosition.from = inter.showPosition;
        inter.tweenPosition.to = inter.hidePosition;
        inter.tweenPosition.ResetToPlay();

        inter.background.SetActive(false);

        AudionManger.inter.Play("PUZZLE_Success_Guitar_1_Fast_Three_Note_Climb_Dry_stereo");

        isShow = false;
    }
}
