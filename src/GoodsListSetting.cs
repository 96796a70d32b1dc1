/*
 * Describes store offers: each StoreGoods gives the type and amount received, the currency type
 * and price paid, icons, a props ID and per-platform store IDs, and GoodsListSetting holds the
 * list.
 */
using UnityEngine ;
using System.Collections.Generic ;

[System.Serializable]
public class StoreGoods{
	public enum GoodsType{
		Diamond,
		Gold,
		Money,
		Props,
		Energy
		
	}
	public Texture2D goodsIcon;
	
	public GoodsType getType = GoodsType.Gold;
	
	public int getCount;
	
	public GoodsType payType;
	public float payCount;
	public Texture2D payItemIcon;
	public string propsID;
	
    public string goodsIOSID ;
    public string goodsAndroidID;
}

public class GoodsListSetting :MonoBehaviour{
	public List<StoreGoods> goods = new List<StoreGoods>();
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
