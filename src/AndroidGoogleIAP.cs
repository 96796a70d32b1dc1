using UnityEngine;

/// <summary>
/// Real-money goods: billing is asked for the goods' Android product, and only a paid answer
/// grants the goods.
/// </summary>
public class AndroidGoogleIAP {

	public static void purchase(StoreGoods goods){
		GoogleBilling.Purchase(goods.goodsAndroidID, delegate(BillingResult result) {
			if (result.isPaid) {
				UI_StoreUI.GetBuyGoodes(goods);
			} else {
				Debug.Log("Purchase not paid: " + result.productId);
			}
		});
	}
}
