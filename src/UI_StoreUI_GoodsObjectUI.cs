/*
 * One store entry: it shows an offer's icon, amount and price and keeps the offer for the buy
 * handler.
 */
using UnityEngine;

public class UI_StoreUI_GoodsObjectUI : MonoBehaviour {

    public UITexture goodsIcon;
    public UILabel getCountLabel;
    public UILabel payCountLabel;
    public UITexture payIcon;
    public UIEventListener payButton;

    StoreGoods curGoods;
    public StoreGoods getCurGoods
    {
        get
        {
            return curGoods;
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetData(StoreGoods storeGoods)
    {
        // getCurGoods returns this offer, which is how UI_StoreUI reads it on a buy click.
        curGoods = storeGoods;

        goodsIcon.mainTexture = storeGoods.goodsIcon;
        // The amount gets an X prefix, so getCount 3 shows as X3.
        getCountLabel.text = "X"+storeGoods.getCount;
        payCountLabel.text = storeGoods.payCount.ToString();
        payIcon.mainTexture = storeGoods.payItemIcon;
    }
}
