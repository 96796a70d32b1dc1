/*
 * Pops up a purchase result: either the success view with the goods icon and amount, or the
 * failure view with the payment currency's icon. Awake stores a single instance for the static
 * Show and Hide. Show slides the panel in and records the time, and Update slides it out once more
 * than 2 seconds have passed. Start hides it so it begins off screen.
 */
using UnityEngine;

public class UI_StoreUI_SuccessfulPurchaseUI : MonoBehaviour {

    static UI_StoreUI_SuccessfulPurchaseUI _inter;

    public UILabel titleLabel;

        
    public TweenPosition tweenPosition;
    public UITexture goodsTexture;
    public UILabel getCount;

    public UITexture pailedTexture;

    public GameObject successfulUI;
    public GameObject failedUI;



    bool isShow;
    float time;
    Vector3 hidePosition = new Vector3(0, 2000, 0);
    Vector3 showPosition = Vector3.zero;

    public static UI_StoreUI_SuccessfulPurchaseUI inter
    {
        get
        {
            return _inter;
        }
    }

    public void OnSuccessfulPurchase(StoreGoods goods)
    {
        successfulUI.SetActive(true);
        failedUI.SetActive(false);
        goodsTexture.mainTexture = goods.goodsIcon;
        getCount.text = goods.getCount.ToString();
        Show();
    }

    public void OnPurchaseFailed(StoreGoods goods)
    {
        successfulUI.SetActive(false);
        failedUI.SetActive(true);
        // The failure view shows the currency the player lacked, taken from the offer's payment
        // icon.
        pailedTexture.mainTexture = goods.payItemIcon;
        Show();
    }

    void Awake()
    {
        _inter = this;
    }

    // Use this for initialization
    void Start () {
        Hide();
	}
	
	// Update is called once per frame
	void Update () {
        if(isShow)
        {
            if(Time.time - time > 2.0f)
            {
                Hide();
            }
        }
	}

    public static void Show()
    {
        inter.tweenPosition.from = inter.hidePosition;
        inter.tweenPosition.to = inter.showPosition;
        inter.tweenPosition.ResetToPlay();
        // Each Show restarts the 2 second countdown, so a second result keeps the popup up longer.
        inter.time = Time.time;
        inter.isShow = true;
    }

    public static void Hide()
    {
        inter.tweenPosition.from = inter.showPosition;
        inter.tweenPosition.to = inter.hidePosition;
        inter.tweenPosition.ResetToPlay();
        inter.isShow = false;
    }
}
