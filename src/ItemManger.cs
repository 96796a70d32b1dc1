using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The prop items the board makes from patterns and prop combinations, loaded from Resources
/// "ItemManger".
/// </summary>
public class ItemManger : MonoBehaviour {
	public List<Item> popPropsItems = new List<Item>();

	/// <summary>
	/// The first prop item of that type, or null when there is none.
	/// </summary>
	public Item GetItem(PopPropsType popPropsType){
		for (int i = 0; i < popPropsItems.Count; i++){
			if (popPropsItems[i].itemType == ItemType.PopProps && popPropsItems[i].popPropsType == popPropsType){
				return popPropsItems[i];
			}
		}
		return null;
	}
}
