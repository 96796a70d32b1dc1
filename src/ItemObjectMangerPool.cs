using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the board's tiles. A tile taken off the board is hidden here and handed out again before
/// a new one is cloned. A tile that played its death out (IsDeathOver) is reported to
/// GameManger.onItemDie as it leaves.
/// </summary>
public class ItemObjectMangerPool : MonoBehaviour {

	private static ItemObjectMangerPool _inter;
	public static ItemObjectMangerPool inter{
		get{
			// Made on first use in the board's scene, so it goes with that scene.
			if (_inter == null) {
				GameObject obj = new GameObject("ItemObjectMangerPool");
				_inter = obj.AddComponent<ItemObjectMangerPool>();
			}
			return _inter;
		}
	}

	List<UI_ItemUI> hideItemUIs = new List<UI_ItemUI>();

	public UI_ItemUI AddChild(GameObject parent, UI_ItemUI prefab){
		UI_ItemUI itemUI = null;
		while (itemUI == null && hideItemUIs.Count > 0) {
			itemUI = hideItemUIs[hideItemUIs.Count - 1];
			hideItemUIs.RemoveAt(hideItemUIs.Count - 1);
		}
		if (itemUI == null) {
			return NGUITools.AddChild(parent, prefab.gameObject).GetComponent<UI_ItemUI>();
		}
		itemUI.transform.parent = parent.transform;
		itemUI.transform.localEulerAngles = Vector3.zero;
		itemUI.Init();
		itemUI.isHide = false;
		itemUI.gameObject.SetActive(true);
		return itemUI;
	}

	public void HideObject(UI_ItemUI itemUI){
		if (hideItemUIs.Contains(itemUI)) {
			return;
		}
		if (itemUI.itemGamingType == ItemGaingType.IsDeathOver && GameManger.inter.onItemDie != null) {
			GameManger.inter.onItemDie(itemUI, itemUI.itemCount);
		}
		itemUI.isHide = true;
		itemUI.gameObject.SetActive(false);
		hideItemUIs.Add(itemUI);
	}
}
