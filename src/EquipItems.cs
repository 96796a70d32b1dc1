/*
 * Resolves each ID in itemIDs through InvDatabase, gives the item a random quality and a level
 * within its base range, and equips it on this object's InvEquipment, adding one if absent;
 * unknown IDs only log a warning.
 */
using UnityEngine;

/// <summary>
/// This example script will equip all the specified items on start.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			int totalQualities = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem baseItem = InvDatabase.FindByID(id);

				if (baseItem != null)
				{
					InvGameItem item = new InvGameItem(id, baseItem);
					// Random.Range over ints excludes the maximum, so quality is 0 to 11.
					item.quality = (InvGameItem.Quality)Random.Range(0, totalQualities);
					item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
					eq.Equip(item);
				}
				else
				{
					Debug.LogWarning("Can't resolve the item ID of " + id);
				}
			}
		}
		Destroy(this);
	}
}
