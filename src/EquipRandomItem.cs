using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This example can be used to equip a random item.
/// Meant to be attached to a button.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Only the first database's item list is used.
		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int totalQualities = 12;
		// The index is drawn from 0 to Count - 1 and is also passed as the item ID.
		int itemIndex = Random.Range(0, items.Count);
		InvBaseItem baseItem = items[itemIndex];
		InvGameItem item = new InvGameItem(itemIndex, baseItem);
		// Quality falls between 0 and 11, because the upper bound is excluded.
		item.quality = (InvGameItem.Quality)Random.Range(0, totalQualities);
		item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
		equipment.Equip(item);
	}
}
